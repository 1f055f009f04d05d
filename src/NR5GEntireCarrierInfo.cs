/*
 * Models an NR5G multi-carrier configuration on top of the application's data dictionary and
 * derives band-level figures from it. The constructor creates one per-carrier object for each slot
 * up to a fixed maximum. It binds each one to its element of the MeasureCarrier and
 * ComponentCarrierFreqOffsetArray parameter arrays. Most members read the live
 * NumComponentCarriers value on every call and look only at that many leading carriers, so a
 * change to that parameter takes effect without rebuilding the list. From those carriers it
 * computes extreme indices, band edges, spans, sub-block edges and gaps, a reference and center
 * frequency, and an interference band placed by enum parameters; it also formats frequencies as
 * text. The ascending-order index list is filled only when
 * CreateLteAdvAscendingOrderEntireCarrierInfo is called, so callers must call that first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.Application;
using Agilent.SA.Common.Log;
using Agilent.SA.Common.Extensions;
using Agilent.SA.Framework.Core;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Keysight.SA.Data;

namespace Agilent.SA.NR5G
{
    /// <summary>
    /// The carrier slots are fixed at construction, while which slots count, which are measured and
    /// where they sit are read from the dictionary and the carrier objects at each access.
    /// </summary>
    class NR5GEntireCarrierInfo : EntireCarrierInfo
    {
        /// <summary>
        /// Both dictionary arrays are indexed from 0 to maxNumberOfCarriers - 1, so each must hold
        /// at least that many elements.
        /// </summary>
        public NR5GEntireCarrierInfo(IApplication application, int maxNumberOfCarriers)
        {
            _application = application;
            _dataDictionary = application.DataDictionary;

            var measureCarrier = _dataDictionary.SafeGet<IBooleanParameterArray>("MeasureCarrier");
            var carrierOffset = _dataDictionary.SafeGet<IFrequencyParameterArray>("ComponentCarrierFreqOffsetArray");

            // This class adds entries only in the loop below, so the list keeps
            // maxNumberOfCarriers entries and NumberOfCarriers chooses how many leading ones take
            // part.
            _carriers = new List<SingleCarrierInfo>(maxNumberOfCarriers);
           
            for (int i = 0; i < maxNumberOfCarriers; i++)
            {
                // Each carrier receives the dictionary, a reference back to this object and its
                // slot index, and is added to the list before its data objects are bound.
                var nr5gSingleCarrierInfo = new NR5GSingleCarrierInfo(_dataDictionary, this, i);
                Carriers.Add(nr5gSingleCarrierInfo);
                nr5gSingleCarrierInfo.SetMeasureCarrierOnDataObject(measureCarrier[i]);
                nr5gSingleCarrierInfo.SetCarrierOffsetDataObject(carrierOffset[i]);
            }
            
            // The parameter object is kept rather than its value, so NumberOfCarriers and every
            // member built on it follow later changes to the carrier count.
            _numberOfCarriersParameter = _dataDictionary.SafeGet<IIntParameter>("NumComponentCarriers");
        }

        private readonly IApplication _application;
        private readonly IDataDictionary _dataDictionary;
        private readonly IIntParameter _numberOfCarriersParameter;
        private readonly IList<SingleCarrierInfo> _carriers;
        public override IList<SingleCarrierInfo> Carriers => _carriers;
        /// <summary>
        /// Stays empty until CreateLteAdvAscendingOrderEntireCarrierInfo fills it, and is not
        /// refreshed when carriers or the count change afterwards.
        /// </summary>
        public override List<int> LteAdvAscendingOrderCarrierIndexList { get; } =
            new List<int>();

        /// <summary>
        /// Only the first NumberOfCarriers slots are searched, and a new list is returned on each
        /// call; a sub-block with no configured carriers gives an empty list.
        /// </summary>
        public override IList<SingleCarrierInfo> GetSubblockCarrierInfos(int subblockIndex)
        {
            var nc = _numberOfCarriersParameter.Value;
            return Carriers.Take(nc)
                .Where(c => c.SubBlockIndex == subblockIndex)
                .ToList();
        }

        public override SingleCarrierInfo GetSubblockLowestCarrierInfo(int subblockIndex)
        {
            var subBlockCarriers = GetSubblockCarrierInfos(subblockIndex);
            if (subBlockCarriers.Count == 0) return null;

            var minFreq = subBlockCarriers.Min(c => c.CarrierFrequency);
            // Ties go to the first match in slot order; for example frequencies 3.5e9 in slot 0
            // and 3.4e9 in slots 1 and 2 give the carrier in slot 1.
            var lowestCarrier = subBlockCarriers.First(c => Math.Abs(c.CarrierFrequency - minFreq) < 1e-10);
            return lowestCarrier;
        }

        public override SingleCarrierInfo GetSubblockHighestCarrierInfo(int subblockIndex)
        {
            var subBlockCarriers = GetSubblockCarrierInfos(subblockIndex);
            if (subBlockCarriers.Count == 0) return null;

            var maxFreq = subBlockCarriers.Max(c => c.CarrierFrequency);
            // Same tie rule as the lowest search: the earliest slot whose frequency is within
            // 1e-10 Hz of the maximum wins.
            var highestCarrier = subBlockCarriers.First(c => Math.Abs(c.CarrierFrequency - maxFreq) < 1e-10);
            return highestCarrier;
        }

        /// <summary>
        /// Builds a permutation of carrier slots sorted by CarrierFrequency. For example
        /// frequencies 3.6e9, 3.5e9 and 3.7e9 in slots 0, 1 and 2 give the list 1, 0, 2. List.Sort
        /// is not stable, so carriers with equal frequency can come out in either order.
        /// </summary>
        public override void CreateLteAdvAscendingOrderEntireCarrierInfo()
        {
            //1. Create a list of index versus frequency
            var indexVsFrequencyList = new List<Tuple<int, double>>();
            var numberOfCarriers = NumberOfCarriers;
            for (var i = 0; i < numberOfCarriers; i++)
                indexVsFrequencyList.Add(new Tuple<int, double>(i, Carriers[i].CarrierFrequency));
            //sort index versus frequency in the ascending order of frequency
            indexVsFrequencyList.Sort((x, y) => x.Item2.CompareTo(y.Item2));

            //2. Create an index vs carrier frequency in the ascending order of carrier frequency
            LteAdvAscendingOrderCarrierIndexList.Clear();
            for (var i = 0; i < numberOfCarriers; i++)
                LteAdvAscendingOrderCarrierIndexList.Add(indexVsFrequencyList[i].Item1);
            indexVsFrequencyList.Clear();
        }

        /// <summary>
        /// Read live from the parameter; loops below index Carriers directly up to this value, so
        /// it must not exceed the number of slots created in the constructor.
        /// </summary>
        public override int NumberOfCarriers => _numberOfCarriersParameter.Value;
        /// <summary>
        /// This count runs over the first NumberOfCarriers only.
        /// </summary>
        public override int NumberOfActiveCarriers => Carriers.Take(NumberOfCarriers).Count(carrier => carrier.MeasureOn);
        /// <summary>
        /// Null when none of the configured carriers has MeasureOn set.
        /// </summary>
        public override SingleCarrierInfo FirstActiveCarrier => Carriers.Take(NumberOfCarriers).FirstOrDefault(carrier => carrier.MeasureOn);

        /// <summary>
        /// Compares frequencies rather than slot order; the strict comparison keeps the earliest
        /// slot on a tie, and zero configured carriers gives index 0.
        /// </summary>
        public override int UpperCarrierIndex
        {
            get
            {
                var highestFrequency = double.MinValue;
                var indexOfHighestCarrier = 0;
                for (var i = 0; i < NumberOfCarriers; i++)
                {
                    if (Carriers[i].CarrierFrequency > highestFrequency)
                    {
                        highestFrequency = Carriers[i].CarrierFrequency;
                        indexOfHighestCarrier = i;
                    }
                }
                return indexOfHighestCarrier;
            }
        }

        /// <summary>
        /// Only carriers with MeasureOn take part; when none does, the result is 0, the same value
        /// as when slot 0 is the real answer.
        /// </summary>
        public override int UpperActiveCarrierIndex
        {
            get
            {
                var highestFrequency = double.MinValue;
                var indexOfHighestCarrier = 0;
                for (var i = 0; i < NumberOfCarriers; i++)
                {
                    if (Carriers[i].MeasureOn && Carriers[i].CarrierFrequency > highestFrequency)
                    {
                        highestFrequency = Carriers[i].CarrierFrequency;
                        indexOfHighestCarrier = i;
                    }
                }
                return indexOfHighestCarrier;
            }
        }

        /// <summary>
        /// Mirror of UpperCarrierIndex using the smallest frequency; ties keep the earliest slot
        /// and zero carriers gives 0.
        /// </summary>
        public override int LowerCarrierIndex
        {
            get
            {
                var lowestFrequency = double.MaxValue;
                var indexOfLowestCarrier = 0;
                for (var i = 0; i < NumberOfCarriers; i++)
                {
                    if (Carriers[i].CarrierFrequency < lowestFrequency)
                    {
                        lowestFrequency = Carriers[i].CarrierFrequency;
                        indexOfLowestCarrier = i;
                    }
                }
                return indexOfLowestCarrier;
            }
        }

        /// <summary>
        /// Mirror of UpperActiveCarrierIndex; returns 0 when no configured carrier is active.
        /// </summary>
        public override int LowerActiveCarrierIndex
        {
            get
            {
                var lowestFrequency = double.MaxValue;
                var indexOfLowestCarrier = 0;
                for (var i = 0; i < NumberOfCarriers; i++)
                {
                    if (Carriers[i].MeasureOn && Carriers[i].CarrierFrequency < lowestFrequency)
                    {
                        lowestFrequency = Carriers[i].CarrierFrequency;
                        indexOfLowestCarrier = i;
                    }
                }
                return indexOfLowestCarrier;
            }
        }

        /// <summary>
        /// Read from the dictionary on each access rather than cached.
        /// </summary>
        public override bool InterferencePresent => _dataDictionary.SafeGet<IBooleanParameter>("InterferencePwrPresent").Value;

        /// <summary>
        /// The interference band is centered on CalcInterferenceFrequency and spans
        /// InterferenceSpan; for example a center of 3.6e9 and a span of 10e6 give 3.595e9 here and
        /// 3.605e9 for the stop frequency.
        /// </summary>
        public override double InterferenceStartFrequency
        {
            get
            {
                var interferenceSpan = _dataDictionary.SafeGet<IFrequencyParameter>("InterferenceSpan").Value;
                var centerFreq = CalcInterferenceFrequency();
                return centerFreq - interferenceSpan / 2;
            }
        }

        public override double InterferenceStopFrequency
        {
            get
            {
                var interferenceSpan = _dataDictionary.SafeGet<IFrequencyParameter>("InterferenceSpan").Value;
                var centerFreq = CalcInterferenceFrequency();
                return centerFreq + interferenceSpan / 2;
            }
        }

        /// <summary>
        /// Lookup order is the current measurement's own sub-dictionary, then the top-level
        /// dictionary, then a default of 1e9 Hz. Without an application or a current measurement
        /// only the top-level dictionary is checked.
        /// </summary>
        public override double CarrierRefFrequency
        {
            get
            {
                double ref_freq = 1e9;
                if (_application != null && _application.CurrentMeasurement != null)
                {
                    var measName = _application.CurrentMeasurement.Name;
                    //note that we are looking up by measName not simply CarrierRefFreq in the dictionary.
                    var measDict = _dataDictionary.SafeGet<IDataDictionary>(measName);
                    if (measDict.Contains("CarrierRefFreq"))
                        ref_freq = measDict.SafeGet<IFrequencyParameter>("CarrierRefFreq").Value;
                    else if (_dataDictionary.Contains("CarrierRefFreq"))
                        ref_freq = _dataDictionary.SafeGet<IFrequencyParameter>("CarrierRefFreq").Value;
                }
                else if (_dataDictionary.Contains("CarrierRefFreq"))
                    ref_freq = _dataDictionary.SafeGet<IFrequencyParameter>("CarrierRefFreq").Value;
                return ref_freq;
            }

        }

        public override double CenterFrequency
        {
            get
            {
                var freqOffset = _dataDictionary.SafeGet<IFrequencyParameter>("CenterFreqOffset").Value;
                // For example a reference of 3.5e9 and a CenterFreqOffset of -20e6 give 3.48e9.
                return CarrierRefFrequency + freqOffset;
            }
        }

        /// <summary>
        /// Edges come from the carriers with the lowest and highest CarrierFrequency, not from the
        /// smallest start or largest stop edge. For example carriers at 3.5e9 and 3.6e9, each
        /// reaching 50e6 to either side, give 3.65e9 - 3.45e9 = 200e6.
        /// </summary>
        public override double RFBW
        {
            get
            {
                var lowerCarrierLeftEdge = Carriers[LowerCarrierIndex].StartFrequencyDefinedByFoffsetRAT;
                var upperCarrierRightEdge = Carriers[UpperCarrierIndex].StopFrequencyDefinedByFoffsetRAT;
                return upperCarrierRightEdge - lowerCarrierLeftEdge;
            }
        }

        public override double RFBWCenterFrequency
        {
            get
            {
                var lowerCarrierLeftEdge = Carriers[LowerCarrierIndex].StartFrequencyDefinedByFoffsetRAT;
                // Midpoint of the RFBW band, measured up from the lowest carrier's left edge.
                return lowerCarrierLeftEdge + RFBW / 2;
            }
        }

        /// <summary>
        /// Picks GHz, MHz or kHz by magnitude and writes the remainder in that unit as a decimal
        /// fraction; the sign is handled separately and fractions of a hertz are dropped by
        /// Math.Floor. For example 3.55e9 gives quotient 3 and remainder 550000000, trimmed to
        /// "55", so "3.55 GHz"; exactly 1e9 gives "1.0 GHz"; NaN gives "---".
        /// </summary>
        public override string FrequencyFormattedValue(double value)
        {
            if (double.IsNaN(value)) return "---";
            
            string sign = "";

            if (value < 0)
            {
                sign = "-";
                value = -value;
            }
            int remainder = 0;
            int quotient = 0;
            if (value >= 1e9)
            {
                quotient = (int)Math.Floor(value / 1e9);
                remainder = (int)(Math.Floor(value) - quotient * 1e9);
                if (remainder == 0)
                    return sign + quotient + ".0 GHz";
                // Padding to nine digits keeps the fraction's leading zeros before trailing zeros
                // are trimmed: 1.005e9 gives remainder 5000000, padded to "005000000", trimmed to
                // "005", so "1.005 GHz".
                return sign + quotient + "." + remainder.ToString().PadLeft(9, '0').TrimEnd('0') + " GHz";
            }
            if (value >= 1e6)
            {
                quotient = (int)Math.Floor(value / 1e6);
                remainder = (int)(Math.Floor(value) - quotient * 1e6);
                if (remainder == 0)
                    return sign + quotient + ".0 MHz";
                return sign + quotient + "." + remainder.ToString().PadLeft(6, '0').TrimEnd('0') + " MHz";
            }
            if (value >= 1e3)
            {
                quotient = (int)Math.Floor(value / 1e3);
                remainder = (int)(Math.Floor(value) - quotient * 1e3);
                if (remainder == 0)
                    return sign + quotient + ".0 kHz";
                else
                    return sign + quotient + "." + remainder.ToString().PadLeft(3, '0').TrimEnd('0') + " kHz";
            }
            // Below 1 kHz only whole hertz are shown, with no fraction, so 2.5 gives "2 Hz" and 0
            // gives "0 Hz".
            quotient = (int)Math.Floor(value);
            return sign + quotient + " Hz";
        }

        /// <summary>
        /// Always in MHz even below 1 MHz, so 500e3 gives quotient 0 and "0M5Hz"; fractions of a
        /// hertz are dropped.
        /// </summary>
        public override string RFBWMHz
        {
            get
            {
                var rfBw = RFBW;
                // Builds a compact label with the fraction written after the "M". For example,
                // 100e6 gives "100MHz", 20.5e6 gives decimal 500000, trimmed to "5", so "20M5Hz",
                // and 20.05e6 gives 50000, padded to "050000" and trimmed to "05", so "20M05Hz".
                var quotient = (int)Math.Floor(rfBw / 1e6);
                var decimalValue = (int)Math.Floor(rfBw) - quotient * 1000000;
                return "" + quotient + "M" + (decimalValue == 0 ? "" : decimalValue.ToString().PadLeft(6, '0').TrimEnd('0')) + "Hz";
            }
        }

        /// <summary>
        /// Returns twice the larger distance from the reference frequency to either outer edge,
        /// giving a span centered on the reference that covers every configured carrier. For
        /// example a reference of 3.5e9 with edges 3.45e9 and 3.65e9 gives distances 50e6 and
        /// 150e6, so 300e6.
        /// </summary>
        public override double RFBWCenteredAtReferenceFrequency
        {
            get
            {
                var refFreq = CarrierRefFrequency;
                var lowerCarrierLeftEdge = Carriers[LowerCarrierIndex].StartFrequencyDefinedByFoffsetRAT;
                var upperCarrierRightEdge = Carriers[UpperCarrierIndex].StopFrequencyDefinedByFoffsetRAT;

                var diff1 = Math.Abs(refFreq - lowerCarrierLeftEdge);
                var diff2 = Math.Abs(upperCarrierRightEdge - refFreq);
                return 2 * Math.Max(diff1, diff2);
            }
        }

        /// <summary>
        /// Sums only the integration bandwidths of active configured carriers, so gaps between
        /// carriers are not counted; with no active carrier the result is 0.
        /// </summary>
        public override double ActiveCarriersChanBW
        {
            get
            {
                double activeChanBw = 0.0;

                for (var i = 0; i < NumberOfCarriers; i++)
                {
                    if (Carriers[i].MeasureOn)
                    {
                        activeChanBw += Carriers[i].ChpIntegBw;
                    }
                }
                return activeChanBw;
            }
        }

        /// <summary>
        /// Counts every configured carrier, whether or not it is measured. Enumerable.Min and Max
        /// throw on an empty sequence of doubles, so NumberOfCarriers must be at least 1.
        /// </summary>
        public override double ChpSpan
        {
            get
            {
                var configuredCarriers = Carriers.Take(NumberOfCarriers);
                var chpLower = configuredCarriers.Select(c => c.ChpIntegBandStartFrequency).Min();
                var chpUpper = configuredCarriers.Select(c => c.ChpIntegBandStopFrequency).Max();

                return chpUpper - chpLower;
            }
        }

        /// <summary>
        /// Same scheme as ChpSpan using channel-spacing edges, with the same need for at least one
        /// configured carrier.
        /// </summary>
        public override double AcpCarriersSpan
        {
            get
            {
                var configuredCarriers = Carriers.Take(NumberOfCarriers);
                var spacingLower = configuredCarriers.Select(c => c.ChSpacingStartFrequency).Min();
                var spacingUpper = configuredCarriers.Select(c => c.ChSpacingStopFrequency).Max();

                return spacingUpper - spacingLower;
            }
        }

        public override double ChpCenterFrequency
        {
            get
            {
                // Adds half of ChpSpan to the integration start of the carrier at
                // LowerCarrierIndex, which is the carrier lowest by CarrierFrequency.
                var lowerCarrierChpLower = Carriers[LowerCarrierIndex].ChpIntegBandStartFrequency;
                return lowerCarrierChpLower + ChpSpan / 2;
            }
        }

        /// <summary>
        /// True when any configured carrier is narrow-bandwidth; the loop keeps going after a
        /// match, but the result does not change.
        /// </summary>
        public override bool NarrowCarriersIncluded
        {
            get
            {
                var result = false;
                for (var i = 0; i < NumberOfCarriers; i++)
                {
                    var carrier = Carriers[i];
                    if (carrier.NarrowBwCarrier)
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Both flags refer to the outermost carriers chosen by frequency, active or not.
        /// </summary>
        public override bool NarrowCarrierUppermost => Carriers[UpperCarrierIndex].NarrowBwCarrier;

        public override bool NarrowCarrierLowermost => Carriers[LowerCarrierIndex].NarrowBwCarrier;

        /// <summary>
        /// Works by slot order, not frequency: it scans down from the last configured slot and
        /// returns the first active carrier, which may differ from the carrier at
        /// UpperActiveCarrierIndex. Null when none is active.
        /// </summary>
        public override SingleCarrierInfo GetHighestActiveCarrierInfo()
        {
            for (var i = NumberOfCarriers - 1; i >= 0; i--)
            {
                if (Carriers[i].MeasureOn) return Carriers[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the active carrier with the smallest slot index, or null; frequency is not
        /// compared.
        /// </summary>
        public override SingleCarrierInfo GetLowestActiveCarrierInfo()
        {
            for (var i = 0; i < NumberOfCarriers; i++)
            {
                if (Carriers[i].MeasureOn) return Carriers[i];
            }
            return null;
        }

        public override SingleCarrierInfo GetSubblockLowestActiveCarrierInfo(int subblockIndex)
        {
            // The Where filter is re-run by Count, Min and First; the result is null when the
            // sub-block has no active configured carrier, and ties go to the earliest slot.
            var subBlockCarriers = GetSubblockCarrierInfos(subblockIndex).Where(c => c.MeasureOn);
            if (subBlockCarriers.Count() == 0) return null;

            var minFreq = subBlockCarriers.Min(c => c.CarrierFrequency);
            var lowestCarrier = subBlockCarriers.First(c => Math.Abs(c.CarrierFrequency - minFreq) < 1e-10);
            return lowestCarrier;
        }

        public override SingleCarrierInfo GetSubblockHighestActiveCarrierInfo(int subblockIndex)
        {
            // Active-only mirror of GetSubblockHighestCarrierInfo, with the same null and tie
            // rules.
            var subBlockCarriers = GetSubblockCarrierInfos(subblockIndex).Where(c => c.MeasureOn);
            if (subBlockCarriers.Count() == 0) return null;

            var maxFreq = subBlockCarriers.Max(c => c.CarrierFrequency);
            var highestCarrier = subBlockCarriers.First(c => Math.Abs(c.CarrierFrequency - maxFreq) < 1e-10);
            return highestCarrier;
        }


        /// <summary>
        /// Also true when NumberOfCarriers is 0.
        /// </summary>
        public override bool CheckAllCarriersDisable()
        {
            var nc = NumberOfCarriers;
            var enabledCarriers = Carriers.Take(nc).Where(c => c.MeasureOn);
            return !enabledCarriers.Any();
        }

        public override bool CheckSubblockAllCarriersDisable(int subblockIndex)
        {
            // Also true for a sub-block index with no configured carriers.
            var enabledCarriers = GetSubblockCarrierInfos(subblockIndex).Where(c => c.MeasureOn);
            return !enabledCarriers.Any();
        }

        /// <summary>
        /// Smallest start edge over all configured carriers in the sub-block, active or not. The
        /// result is NaN, not the double.MaxValue seed, when the sub-block has no carriers.
        /// </summary>
        public override double SubBlockLowerEdge(int subBlockIndex)
        {
            var result = double.MaxValue;
            var subBlockCarriers = Carriers.Take(NumberOfCarriers).Where(c => c.SubBlockIndex == subBlockIndex);
            var lowerValues = subBlockCarriers.Select(c => c.StartFrequencyDefinedByFoffsetRAT);
            if (!lowerValues.Any()) return double.NaN;
            result = lowerValues.Min();
            return result;
        }

        /// <summary>
        /// Largest stop edge in the sub-block, or NaN when it has no configured carriers.
        /// </summary>
        public override double SubBlockUpperEdge(int subBlockIndex)
        {
            var result = double.MinValue;
            var subBlockCarriers = Carriers.Take(NumberOfCarriers).Where(c => c.SubBlockIndex == subBlockIndex);
            var upperValues = subBlockCarriers.Select(c => c.StopFrequencyDefinedByFoffsetRAT);
            if (!upperValues.Any()) return double.NaN;
            result = upperValues.Max();
            return result;
        }
               
        /// <summary>
        /// NaN from either edge carries through, so an empty sub-block gives NaN here and in
        /// SubBlockCenterFreq. For example edges 3.4e9 and 3.5e9 give 100e6 and a center of 3.45e9.
        /// </summary>
        public override double SubBlockBw(int subBlockIndex)
        {
            return SubBlockUpperEdge(subBlockIndex) - SubBlockLowerEdge(subBlockIndex);
        }

        public override double SubBlockCenterFreq(int subBlockIndex)
        {
            return SubBlockLowerEdge(subBlockIndex) + SubBlockBw(subBlockIndex) / 2;
        }

        /// <summary>
        /// Gap from the top of this sub-block to the bottom of the next index up; for example an
        /// upper edge of 3.5e9 and a next lower edge of 3.55e9 give 50e6. Overlapping sub-blocks
        /// give a negative value and a missing sub-block gives NaN.
        /// </summary>
        public override double SubBlockGap(int lowerSubBlockIndex)
        {

            var upperSubBlockIndex = lowerSubBlockIndex + 1;
            var upperSubBlockLowerEdge = SubBlockLowerEdge(upperSubBlockIndex);
            var lowerSubBlockUpperEdge = SubBlockUpperEdge(lowerSubBlockIndex);

            return upperSubBlockLowerEdge - lowerSubBlockUpperEdge;
        }

        /// <summary>
        /// Takes half of channel spacing minus ACP noise bandwidth at the lowest and highest active
        /// carriers and keeps the larger. For example a spacing of 100e6 and a noise bandwidth of
        /// 98e6 give 1e6. With no active carrier both indices are 0, so slot 0 is used.
        /// </summary>
        public override double MaxNominalGB
        {
            get
            {
                var lowestGuardBandScale = Carriers[LowerActiveCarrierIndex].ChannelSpacing - Carriers[LowerActiveCarrierIndex].ACPMeasNoiseBW;
                var highestGuardBandScale = Carriers[UpperActiveCarrierIndex].ChannelSpacing - Carriers[UpperActiveCarrierIndex].ACPMeasNoiseBW;
                return Math.Max(lowestGuardBandScale / 2, highestGuardBandScale / 2);
            }
        }

        /// <summary>
        /// Measured from the SEM integration start of the lowest-frequency carrier to the SEM
        /// integration stop of the highest, active or not.
        /// </summary>
        public override double SEMTotalIntegBW
        {
            get
            {
                var lowerCarrierLeftEdge = Carriers[LowerCarrierIndex].SEMIntegBandStartFrequency;
                var upperCarrierRightEdge = Carriers[UpperCarrierIndex].SEMIntegBandStopFrequency;
                return upperCarrierRightEdge - lowerCarrierLeftEdge;
            }
        }

        /// <summary>
        /// Reads all four parameters on every call. The offset is added on the upper side and
        /// subtracted on the lower side, so a positive offset moves away from the edge it is
        /// measured from.
        /// </summary>
        private double CalcInterferenceFrequency()
        {
            double interferenceFreq = 0.0;

            var carrierAllocation = (NR5GCarrierAllocType)_dataDictionary.SafeGet<IEnumParameter>("CarrierAllocation").Value;
            var interferenceRegion = (NR5GInterferenceRegionType)_dataDictionary.SafeGet<IEnumParameter>("InterferenceRegion").Value;
            var interferenceOffsetSide = (NR5GInterferenceOffsetSide)_dataDictionary.SafeGet<IEnumParameter>("InterferenceOffsetSide").Value;
            var interferenceOffset = _dataDictionary.SafeGet<IFrequencyParameter>("InterferenceFreqOffset").Value;

            // Contiguous allocation, or an interference region set to outside, places the
            // interferer relative to the edges of the whole band. Otherwise it sits in the gap
            // between sub-blocks 1 and 2, offset up from the top of sub-block 1 or down from the
            // bottom of sub-block 2. A side matching neither case leaves the frequency at 0.
            if (carrierAllocation == NR5GCarrierAllocType.Contiguous
            || interferenceRegion == NR5GInterferenceRegionType.Outside)
            {
                //interference outside subblock
                switch (interferenceOffsetSide)
                {
                    case NR5GInterferenceOffsetSide.UpperSide:
                        var upperCarrierRightEdge =
                            Carriers[UpperCarrierIndex].StopFrequencyDefinedByFoffsetRAT;
                        // For example an upper right edge of 3.65e9 and an offset of 5e6 give
                        // 3.655e9.
                        interferenceFreq = upperCarrierRightEdge + interferenceOffset;
                        break;
                    case NR5GInterferenceOffsetSide.LowerSide:
                        var lowerCarrierLeftEdge =
                            Carriers[LowerCarrierIndex].StartFrequencyDefinedByFoffsetRAT;
                        interferenceFreq = lowerCarrierLeftEdge - interferenceOffset;
                        break;
                }
            }
            else //interference inside subblock
            {
                switch (interferenceOffsetSide)
                {
                    case NR5GInterferenceOffsetSide.UpperSide:
                        // Sub-block indices 1 and 2 are fixed here; if the named sub-block has no
                        // configured carriers, its edge is NaN and so is the result.
                        var subblock1UpperEdge = SubBlockUpperEdge(1);
                        interferenceFreq = subblock1UpperEdge + interferenceOffset;
                        break;
                    case NR5GInterferenceOffsetSide.LowerSide:
                        var subblock2LowerEdge = SubBlockLowerEdge(2);
                        interferenceFreq = subblock2LowerEdge - interferenceOffset;
                        break;
                }
            }

            return interferenceFreq;
        }
  }
}
