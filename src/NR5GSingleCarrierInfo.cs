/*
 * Describes one component carrier of a multi-carrier measurement by reading shared parameters
 * rather than owning any. The carrier's bandwidth type is looked up by its index in a bandwidth
 * enum array held in the shared data dictionary, then mapped to fixed spans, offsets and
 * resolution bandwidths. Its absolute frequency is the reference frequency of the whole carrier
 * set plus its own offset parameter. Integration and noise bandwidths come from a per-carrier
 * nested dictionary, with an array slot picked by radio device. Both setter methods must be called
 * before any frequency or on/off property is read, since those parameters start out null.
 */
using Agilent.SA.Measurements;
using Agilent.SA.Types;
using System;
using System.Diagnostics;
using System.Globalization;

namespace Agilent.SA.NR5G
{
    // based on LteSingleCarrirInfo.cs
    class NR5GSingleCarrierInfo : SingleCarrierInfo
    {
        // if we were just a straight port, we would have 9 SA parameters and their initialization
        // in the application. Since all parameters needed are multi-carrier parameters, we don't
        // need to create parameters here. We will however get the info we need off of the
        // parameters stored as arrays for multi-carrier measurements.

        #region Fields

        private Keysight.SA.Data.IBooleanParameter _measureCarrierOn;
        /// <summary>
        /// Assigned only through SetCarrierOffsetDataObject, and every absolute-frequency property
        /// of this carrier dereferences it, so it must be set first.
        /// </summary>
        private Keysight.SA.Data.IFrequencyParameter _carrierFreqOffset;
        private const string MEAS_CARR_ON_STRING = "On";
        public const string MEAS_CARR_OFF_STRING = "Off";

        /// <summary>
        /// Shared store from which every bandwidth, allocation and formatting value is read on each
        /// access, so results follow the current settings rather than values captured at
        /// construction.
        /// </summary>
        private readonly Agilent.SA.InstInterfaces.IDataDictionary _dataDictionary;
        private readonly Agilent.SA.Measurements.EntireCarrierInfo _entireCarrierInfo;
        /// <summary>
        /// Position of this carrier in the multi-carrier parameter arrays; it must be a valid index
        /// both for the bandwidth array and for the per-carrier parameter-set names.
        /// </summary>
        private readonly int _index;

        #endregion Fields

        #region Initialization

        /// <summary>
        /// Only the dictionary is asserted non-null, and only in debug builds; entireCarrierInfo is
        /// stored as given and is needed later by CarrierFrequency and SubBlockIndex.
        /// </summary>
        public NR5GSingleCarrierInfo(Agilent.SA.InstInterfaces.IDataDictionary dataDictionary, Agilent.SA.Measurements.EntireCarrierInfo entireCarrierInfo, int index)
        {
            Debug.Assert(dataDictionary != null);

            _dataDictionary = dataDictionary;
            _entireCarrierInfo = entireCarrierInfo;
            _index = index;
        }

        #endregion Initialization

        #region Carrier settings

        /// <summary>
        /// The carrier on/off parameter is supplied after construction; until this is called,
        /// MeasureOn and MeasureCarrierText throw on the null reference.
        /// </summary>
        public void SetMeasureCarrierOnDataObject(Keysight.SA.Data.IBooleanParameter param)
        {
            _measureCarrierOn = param;
        }

        public void SetCarrierOffsetDataObject(Keysight.SA.Data.IFrequencyParameter param)
        {
            _carrierFreqOffset = param;
        }

        public override bool MeasureOn
        {
            get { return _measureCarrierOn.Value; }
        }

        public override double CarrierFreqOffset
        {
            get { return _carrierFreqOffset.Value; }
        }

        public override double CarrierFrequency
        {
            // Example: a reference frequency of 3.5e9 and an offset of 10e6 give 3.51e9 Hz.
            get { return _entireCarrierInfo.CarrierRefFrequency + _carrierFreqOffset.Value; }
        }

        // found in: SingleCarrierResults(old).CS
        // used for: SemPointTestAction, SemPoin
        // used in: Original: SingleCarrierResults ctor
        public override double CarrierFreqStart
        {
            // Half the bandwidth is subtracted, so with MHZ_20 and the 3.51e9 centre above, the
            // start is 3.51e9 - 10e6 = 3.5e9 Hz.
            get { return CarrierFrequency - LteBwValue / 2; }
        }

        // found in: SingleCarrierResults(old).CS
        // used for: SemPointTestAction, SemPoin
        // used in: Original: SingleCarrierResults ctor
        public override double CarrierFreqStop
        {
            get { return CarrierFrequency + LteBwValue / 2; }
        }

        public override string CarrierAbsFreqFormattedValue
        {
            get
            {
                return this.FormatFrequencyValue(CarrierFrequency);
            }
        }

        #endregion Carrier settings

        #region offset, units etc

        /// <summary>
        /// Returns 2.5e6 for MHZ_5 and 10e6 for MHZ_20. Any other bandwidth type leaves the value
        /// at 0, which puts the start and stop frequencies derived from it on the carrier frequency
        /// itself.
        /// </summary>
        public override double Foffset_RAT
        {
            get
            {
                double value = 0;
                var bwArray = _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameterArray>("MccMeasCcBWArray");
                NR5GBWType bwType = (NR5GBWType)bwArray[this.Index].Value;
                
                switch (bwType)
                {
                    case NR5GBWType.MHZ_5:
                        value = 2.5e6;
                        break;
                    case NR5GBWType.MHZ_20:
                        value = 10e6;
                        break;
                }

                return value;
            }
        }

        public override double ChpIntegBw
        {
            get
            {
                // The nested dictionary name is chosen by carrier index; when no dictionary exists
                // under that name, the fixed 5e6 fallback is returned instead of a parameter
                // value.
                var dict = _dataDictionary.SafeGet<Agilent.SA.InstInterfaces.IDataDictionary>(NR5GNameStrings.NR5GPowerMeasParamSet[this.Index]);
                if (dict != null)
                {
                    return dict.SafeGet<Keysight.SA.Data.IFrequencyParameter>("CHP Integration BW").Value;
                }
                return 5e6;
            }
        }

        public override string ChpIntegBWText
        {
            get { return FormatFrequencyValue(ChpIntegBw); }
        }

        public override double SEM_IntegBW
        {
            get
            {
                var dict = _dataDictionary.SafeGet<Agilent.SA.InstInterfaces.IDataDictionary>(NR5GNameStrings.NR5GPowerMeasParamSet[this.Index]);
                if (dict != null)
                {
                    // Unlike the CHP width, the SEM width is an array with one slot per radio
                    // device, so the slot comes from the current Radio Device setting.
                    int deviceArrayIndex = GetDeviceArrayIndex(_dataDictionary);
                    var param = dict.SafeGet<Keysight.SA.Data.IFrequencyParameterArray>("SEM Integration BW");
                    return param[deviceArrayIndex].Value;
                }
                return 4.515e6;
            }
        }

        // Every radio device but the default one uses device index 1
        private static int GetDeviceArrayIndex(Agilent.SA.InstInterfaces.IDataDictionary data)
        {
            Agilent.SA.Types.RadioDevice device = (Agilent.SA.Types.RadioDevice)data.SafeGet<Keysight.SA.Data.IEnumParameter>("Radio Device").Value;
            // default(RadioDevice) is the enum's zero value, so only that setting maps to slot 0.
            return (device != default(Agilent.SA.Types.RadioDevice)) ? 1 : 0;
        }

        public override double ACPMeasNoiseBW
        {
            get
            {
                var dict = _dataDictionary.SafeGet<Agilent.SA.InstInterfaces.IDataDictionary>(NR5GNameStrings.NR5GPowerMeasParamSet[this.Index]);
                if (dict != null)
                {
                    int deviceArrayIndex = GetDeviceArrayIndex(_dataDictionary);
                    var param = dict.SafeGet<Keysight.SA.Data.IFrequencyParameterArray>("ACP Measurement Noise BW");
                    return param[deviceArrayIndex].Value;
                }
                // Same lookup as SEM_IntegBW but on the noise-bandwidth array, with the same
                // 4.515e6 fallback when the nested dictionary is absent.
                return 4.515e6;
            }
        }

        public override string ACPMeasNoiseBWText
        {
            get
            {
                return FormatFrequencyValue(ACPMeasNoiseBW);
            }
        }

        public override string CarrierBWText
        {
            get
            {
                return FormatFrequencyValue(ChannelSpacing);
            }
        }

        public override string SEM_IntegBWText
        {
            get
            {
                return FormatFrequencyValue(SEM_IntegBW);
            }
        }

        #endregion SemIntegBWText

        #region dep text

        // The former classes had these two similar methods, always with GHz as units.
        // This one more explicitly uses the "Value" method in the param (so we don't need
        // to add the parameters to parse - it will also now format based on specific units.
        private string FormatFrequencyValue(double value)
        {
            // The formatter parameter is shared: each call overwrites its Value and reads back
            // FormattedValue, so the text follows that parameter's own units and the last
            // formatted number stays stored in it.
            var param = _dataDictionary.SafeGet<Keysight.SA.Data.IFrequencyParameter>("FrequencyValueFormatter");
            param.Value = value;
            return param.FormattedValue;
        }

        #endregion dep text

        #region dont need yet

        // no zero span measurements, not sure why this isn't removed from the single carrier info?
        public override bool SEM_Method
        {
            get { return false; }
        }

        // No SemRbwArray for each bw type, as that is now done in the single
        // carrier info.
        public override double SEM_rbw
        {
            get
            {
                // Returns 47e3 for MHZ_5 and 180e3 for MHZ_20 and throws for any other type,
                // unlike CHP_rbw below, which falls back to a fixed value.
                var bwArray = _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameterArray>("MccMeasCcBWArray");
                NR5GBWType bwType = (NR5GBWType)bwArray[this.Index].Value;

                switch (bwType)
                {
                    case NR5GBWType.MHZ_5:
                        return 47e3;
                    case NR5GBWType.MHZ_20:
                        return 180e3;
                    default:

                        throw new System.InvalidOperationException(
                            "ISingleCarrierInfo.CalculateLteSemRbw detected unknown NR5GBWType: " + bwType.ToString());
                }
            }
        }

        // No SemRbwArray for each bw type, as that is now done in the single
        // carrier info.
        public override double CHP_rbw
        {
            get
            {
                var bwArray = _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameterArray>("MccMeasCcBWArray");
                NR5GBWType bwType = (NR5GBWType)bwArray[this.Index].Value;
                // Any bandwidth type other than the two listed gets 100e3 Hz.
                switch (bwType)
                {
                    case NR5GBWType.MHZ_5:
                        return 68e3;
                    case NR5GBWType.MHZ_20:
                        return 270e3;
                    default:
                        return 100e3;
                }
            }
        }

        public override int Index
        {
            get { return _index; }
        }

        // this method is used to get SemIntegBW in single carrier info. Replacing SemIntegBW.
        public override double ChannelSpacing
        {
            get
            {
                // Channel spacing is the full bandwidth from ConvertBwValue, so MHZ_20 gives 20e6
                // and every other type 5e6; the ChSpacing start and stop properties use half of it
                // on each side.
                var bwArray = _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameterArray>("MccMeasCcBWArray");
                NR5GBWType bwType = (NR5GBWType)bwArray[this.Index].Value;
                return ConvertBwValue(bwType);
            }
        }

        // found in: Carrier Info,LteAdvMeasurement.cs
        // used for: Measurements: AcpMeasurement, ChpMeasurement, FccBwMeasurement, OccBwMeasurement, SpectrumMeasurement
        // quote: Foffset is referred to as (+/- maximum offset from a component carrier) in TS36.
        // units: Hz
        public override double Foffset_OBW
        {
            get
            {
                NR5GBWType bwType;
                var bwArray = _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameterArray>("MccMeasCcBWArray");
                bwType = (NR5GBWType)bwArray[this.Index].Value;
                // Returns the whole bandwidth, 5e6 or 20e6, rather than half of it; other types
                // give 0.
                switch (bwType)
                {
                    case NR5GBWType.MHZ_5:
                        return 5e6;
                    case NR5GBWType.MHZ_20:
                        return 20e6;
                }
                return 0.0e6;
            }
        }
        

        public override int SubBlockIndex
        {
            get
            {
                // Contiguous allocation puts every carrier in sub-block 1 without reading the
                // break point.
                var carrierAlloc = (LteAdvCarrierAllocType) _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameter>("CarrierAllocation").Value;
                if (carrierAlloc == LteAdvCarrierAllocType.Contiguous)
                    return 1;

                var breakPointIndexObj = _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameter>("AllocationBreakPoint").Value;
                // The break point enum value is converted to an integer and used as a carrier
                // position.
                int breakPointIndex = Convert.ToInt32(breakPointIndexObj, CultureInfo.InvariantCulture);

                int numCarriers = _entireCarrierInfo.NumberOfCarriers;
                // A break point at or past the carrier count leaves all carriers in sub-block 1
                // and avoids indexing beyond the carrier list.
                if(breakPointIndex >= numCarriers)
                    return 1;
                double breakCarrierFreq = _entireCarrierInfo.Carriers[breakPointIndex].CarrierFrequency;
                // Only carriers strictly above the break carrier's frequency are in sub-block 2.
                // Example: carriers at 3.5e9, 3.6e9 and 3.7e9 with break point 1 compare against
                // 3.6e9, so only the 3.7e9 carrier returns 2; the break carrier itself returns 1.
                return CarrierFrequency > breakCarrierFreq ? 2 : 1;
            }
        }

        public override double StartFrequencyDefinedByFoffsetRAT
        {
            get
            {
                // With MHZ_20 at 3.51e9 Hz, this gives 3.51e9 - 10e6 = 3.5e9 Hz.
                return CarrierFrequency - Foffset_RAT;
            }
        }

        public override double StopFrequencyDefinedByFoffsetRAT
        {
            get
            {
                return CarrierFrequency + Foffset_RAT;
            }
        }

        public override double ChSpacingStartFrequency
        {
            get
            {
                return CarrierFrequency - ChannelSpacing / 2;
            }
        }

        public override double ChSpacingStopFrequency
        {
            get
            {
                return CarrierFrequency + ChannelSpacing / 2;
            }
        }

        public override double ChpIntegBandStartFrequency
        {
            get
            {
                // These band edges re-read ChpIntegBw, so each access repeats the dictionary
                // lookup.
                return CarrierFrequency - ChpIntegBw / 2;
            }
        }

        public override double ChpIntegBandStopFrequency
        {
            get
            {
                return CarrierFrequency + ChpIntegBw / 2;
            }
        }

        public override double SEMIntegBandStartFrequency
        {
            get
            {
                return CarrierFrequency - SEM_IntegBW / 2;
            }
        }

        public override double SEMIntegBandStopFrequency
        {
            get
            {
                return CarrierFrequency + SEM_IntegBW / 2;
            }
        }

        public override bool NarrowBwCarrier
        {
            get
            {
                // The 3e6 limit is inclusive and is compared against the mapped channel spacing.
                return (ChannelSpacing <= 3e6);
            }
        }

        public override NR5GBWType NR5GBw
        {
            get
            {
                // Unlike the other bandwidth properties, this returns the raw enum without mapping
                // it.
                var bwArray = _dataDictionary.SafeGet<Keysight.SA.Data.IEnumParameterArray>("MccMeasCcBWArray");
                return (NR5GBWType)bwArray[this.Index].Value;
            }
        }

        public override Agilent.SA.Types.LteBWType LteBw
        {
            get
            {
                // Any caller reading this property gets InvalidOperationException, while
                // LteBwValue is served from the NR bandwidth instead.
                throw new System.InvalidOperationException();
            }
        }

        public override double LteBwValue
        {
            get { return ConvertBwValue(NR5GBw); }
        }

        /// <summary>
        /// The default label shares the MHZ_5 branch, so any unlisted bandwidth type maps to 5e6
        /// rather than throwing.
        /// </summary>
        private static double ConvertBwValue(NR5GBWType bwType)
        {
            switch (bwType)
            {
                default:
                case NR5GBWType.MHZ_5:
                    return 5e6;

                case NR5GBWType.MHZ_20:
                    return 20e6;
            }
        }

        /// <summary>
        /// Mirrors ConvertBwValue but yields the mask label text, with the same fall-through of
        /// unknown types to "5MHz".
        /// </summary>
        private static string ConvertBwValue4Mask(NR5GBWType bwType)
        {
            switch (bwType)
            {
                default:
                case NR5GBWType.MHZ_5:
                    return "5MHz";

                case NR5GBWType.MHZ_20:
                    return "20MHz";
            }
        }

        public override string RRCFilterStateText
        {
            get
            {
                // Reports the RRC filter as off whatever the settings.
                return "OFF";
            }
        }

        public override string MeasureCarrierText
        {
            get
            {
                // Reads MeasureOn, so it needs the on/off parameter to be set first.
                if (!MeasureOn)
                    return MEAS_CARR_OFF_STRING;
                return MEAS_CARR_ON_STRING;
            }
        }
        #endregion dont need yet

    }
}
