/*
 * Presents the NR5G multi-carrier setup through the common parameters adapter interface. Values
 * come from two sources held by reference: parameter objects looked up by string key in the data
 * dictionary, and per-carrier and sub-block figures from the EntireCarrierInfo. Nothing is cached,
 * so each property or method reads its source again on every call. Per-carrier methods index the
 * Carriers collection directly with the caller's index. Sub-block members work only with the fixed
 * sub-blocks 1 and 2.
 */
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Interfaces;
using Agilent.SA.Measurements.Interfaces.MultiCarrier;
using Agilent.SA.Types;
using Keysight.SA.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using LTEMC = Agilent.SA.Measurements;

namespace Agilent.SA.NR5G
{
    public class NR5GParametersAdapter : ICommonParametersAdapter
    {
        /// <summary>
        /// Sub-block numbers passed to EntireCarrierInfo: 1 is the lower sub-block and 2 the upper
        /// one. The gap check and the index properties below look at these two only.
        /// </summary>
        private const int LowerSubblockIndex = 1;
        private const int UpperSubblockIndex = 2;
        /// <summary>
        /// Parameters are looked up in this dictionary on every access, so they follow its current
        /// contents.
        /// </summary>
        private IDataDictionary _data;
        private EntireCarrierInfo _entireCarrierInfo;

        /// <summary>
        /// Neither argument is checked for null. A null carrier info shows up only when a member
        /// that reads it is first used.
        /// </summary>
        public NR5GParametersAdapter(IDataDictionary dataDictionary, EntireCarrierInfo entireCarrierInfo)
        {
            _data = dataDictionary;
            _entireCarrierInfo = entireCarrierInfo;
        }

        public IEnumParameter LinkDirection
        {
            get
            {
                return _data.SafeGet<IEnumParameter>("DemodLinkType");
            }
        }

        public IFrequencyParameter CenterFreqOffset
        {
            get
            {
                return _data.SafeGet<IFrequencyParameter>("CenterFreqOffset");
            }
        }

        public IFrequencyParameter CarrierRefFreq
        {
            get
            {
                return _data.SafeGet<IFrequencyParameter>("CarrierRefFreq");
            }
        }

        /// <summary>
        /// Returns the parameter object itself. NumParameterSets reads the same key and returns its
        /// Value.
        /// </summary>
        public IIntParameter NumOfCarriers
        {
            get
            {
                return _data.SafeGet<IIntParameter>("NumComponentCarriers");
            }
        }

        /// <summary>
        /// Taken from the carrier info rather than the dictionary, unlike NumOfCarriers.
        /// </summary>
        public int NumOfActiveCarriers
        {
            get
            {
                return _entireCarrierInfo.NumberOfActiveCarriers;
            }
        }

        /// <summary>
        /// Declared as object, but the value returned is the IEnumParameter stored under the key.
        /// </summary>
        public object SelectedCarrier
        {
            get
            {
                return _data.SafeGet<IEnumParameter>("SelectedComponentCarrier");
            }
        }

        public IFrequencyParameterArray CarrierFreqOffsetArray
        {
            get
            {
                return _data.SafeGet<IFrequencyParameterArray>("ComponentCarrierFreqOffsetArray");
            }
        }

        public IBooleanParameterArray CarrierStateArray
        {
            get
            {
                return _data.SafeGet<IBooleanParameterArray>("MeasureCarrier");
            }
        }

        /// <summary>
        /// Reads from the dictionary passed in, not from the one held by this adapter.
        /// </summary>
        public IFrequencyParameter RFBWCenterFrequencyParameter(IDataDictionary measDataDic)
        {
            return measDataDic.SafeGet<IFrequencyParameter>("NR5GRFBWCenterFrequency");
        }

        public bool InterferencePresent
        {
            get
            {
                return _entireCarrierInfo.InterferencePresent;
            }
        }

        public double InterferenceStartFrequency
        {
            get
            {
                return _entireCarrierInfo.InterferenceStartFrequency;
            }
        }

        public double InterferenceStopFrequency
        {
            get
            {
                return _entireCarrierInfo.InterferenceStopFrequency;
            }
        }

        /// <summary>
        /// This method and the per-carrier methods after it index Carriers directly, so the caller
        /// must pass a valid carrier index.
        /// </summary>
        public double CarrierChpIntegBw(int index)
        {
            return _entireCarrierInfo.Carriers[index].ChpIntegBw;
        }

        public string CarrierChpIntegBwText(int index)
        {
            return _entireCarrierInfo.Carriers[index].ChpIntegBWText;
        }

        public double CarrierFreq(int index)
        {
            return _entireCarrierInfo.Carriers[index].CarrierFrequency;
        }

        /// <summary>
        /// determine whether to measure the specified carrier.
        /// </summary>
        /// <param name="index">The index of the carriers.</param>
        /// <returns>true if the carrier under measurement.</returns>
        public bool CarrierState(int index)
        {
            return _entireCarrierInfo.Carriers[index].MeasureOn;
        }

        public string CarrierAbsFreqFormattedValue(int index)
        {
            return _entireCarrierInfo.Carriers[index].CarrierAbsFreqFormattedValue;
        }

        /// <summary>
        /// Returns the carrier's ChannelSpacing as its bandwidth. The boundary-carrier spacing
        /// properties read the same field.
        /// </summary>
        public double CarrierBW(int index)
        {
            return _entireCarrierInfo.Carriers[index].ChannelSpacing;
        }

        public string CarrierBWText(int index)
        {
            return _entireCarrierInfo.Carriers[index].CarrierBWText;
        }

        /// <summary>
        /// Fixed results: the parameter set name is always null and the radio format is always
        /// empty, whatever the index.
        /// </summary>
        public string CarrierParamSetName(int index)
        {
            return null;
        }

        public string CarrierRadioFormat(int index)
        {
            return string.Empty;
        }

        /// <summary>
        /// Only prefixes the index, so index 2 gives "CC2".
        /// </summary>
        public string CarrierAttributeAnnotation(int index)
        {
            return "CC" + index;
        }

        /// <summary>
        /// Enum.GetName returns null when no member of LteAdvComponentCarrier has the value given
        /// by index.
        /// </summary>
        public string CarrierName(int index)
        {
            return System.Enum.GetName(typeof(LteAdvComponentCarrier), index);
        }

        public double CarrierACPMeasNoiseBW(int index)
        {
            return _entireCarrierInfo.Carriers[index].ACPMeasNoiseBW;
        }

        public string CarrierACPMeasNoiseBWText(int index)
        {
            return _entireCarrierInfo.Carriers[index].ACPMeasNoiseBWText;
        }

        public string CarrierSEMIntegBWText(int index)
        {
            return _entireCarrierInfo.Carriers[index].SEM_IntegBWText;
        }

        public string CarrierRRCFilterStateText(int index)
        {
            return _entireCarrierInfo.Carriers[index].RRCFilterStateText;
        }

        public double CarrierSEMIntegBW(int index)
        {
            return _entireCarrierInfo.Carriers[index].SEM_IntegBW;
        }

        public int CarrierSubblockIndex(int index)
        {
            return _entireCarrierInfo.Carriers[index].SubBlockIndex;
        }

        /// <summary>
        /// The argument is the lower of the two neighbouring sub-blocks, and the gap is computed by
        /// the carrier info.
        /// </summary>
        public double SubblockGap(int lowerSubBlockIndex)
        {
            return _entireCarrierInfo.SubBlockGap(lowerSubBlockIndex);
        }

        public double SubblockBw(int subBlockIndex)
        {
            return _entireCarrierInfo.SubBlockBw(subBlockIndex);
        }

        public double SubblockCenterFreq(int subBlockIndex)
        {
            return _entireCarrierInfo.SubBlockCenterFreq(subBlockIndex);
        }

        /// <summary>
        /// True only when sub-block 1 and sub-block 2 each hold at least one carrier. If either
        /// list is empty, there is no gap to report.
        /// </summary>
        public bool IsSubblockGapExists
        {
            get
            {
                IList<SingleCarrierInfo> lowerInfos = _entireCarrierInfo.GetSubblockCarrierInfos(LowerSubblockIndex);
                IList<SingleCarrierInfo> upperInfos = _entireCarrierInfo.GetSubblockCarrierInfos(UpperSubblockIndex);
                return lowerInfos.Count > 0 && upperInfos.Count > 0;
            }
        }

        public List<int?> LowerSubblockCarrierIndicies
        {
            get
            {
                // Each Index is cast to int? only to match the list type, so this projection never
                // adds a null. An empty sub-block gives an empty list.
                return _entireCarrierInfo.GetSubblockCarrierInfos(LowerSubblockIndex).Select(c => (int?)c.Index).ToList();
            }
        }

        public List<int?> UpperSubblockCarrierIndicies
        {
            get
            {
                return _entireCarrierInfo.GetSubblockCarrierInfos(UpperSubblockIndex).Select(c => (int?)c.Index).ToList();
            }
        }

        /// <summary>
        /// Gives -1 when the carrier info returns no lowest carrier for the lower sub-block. The
        /// three properties below follow the same rule.
        /// </summary>
        public int LowestCarrierIndexInLowerSB
        {
            get
            {
                SingleCarrierInfo carrierInfo = _entireCarrierInfo.GetSubblockLowestCarrierInfo(LowerSubblockIndex);
                return carrierInfo != null ? carrierInfo.Index : -1;
            }
        }

        public int HighestCarrierIndexInLowerSB
        {
            get
            {
                SingleCarrierInfo carrierInfo = _entireCarrierInfo.GetSubblockHighestCarrierInfo(LowerSubblockIndex);
                return carrierInfo != null ? carrierInfo.Index : -1;
            }
        }

        public int LowestCarrierIndexInUpperSB
        {
            get
            {
                SingleCarrierInfo carrierInfo = _entireCarrierInfo.GetSubblockLowestCarrierInfo(UpperSubblockIndex);
                return carrierInfo != null ? carrierInfo.Index : -1;
            }
        }

        public int HighestCarrierIndexInUpperSB
        {
            get
            {
                SingleCarrierInfo carrierInfo = _entireCarrierInfo.GetSubblockHighestCarrierInfo(UpperSubblockIndex);
                return carrierInfo != null ? carrierInfo.Index : -1;
            }
        }



        /// <summary>
        /// Each call fetches the "MccMeasCcBWArray" array again and returns its element at
        /// paramSetIndex.
        /// </summary>
        public IEnumParameter DemodLteBw(int paramSetIndex)
        {
            IEnumParameterArray bwArray = _data.SafeGet<IEnumParameterArray>("MccMeasCcBWArray");
            return bwArray[paramSetIndex];
        }

        /// <summary>
        /// Reads the carrier at UpperCarrierIndex. The RAT-defined and specially-defined modes
        /// share the RAT-based stop frequency. The channel-defined mode, and any other value
        /// through default, use the channel-spacing stop frequency.
        /// </summary>
        public double UpperSideBoundaryFreq(OffsetFreqDefineType offsetType)
        {
            int bound = _entireCarrierInfo.UpperCarrierIndex;

            switch (offsetType)
            {
                case OffsetFreqDefineType.FoffsetMode_DefinedByRat:
                case OffsetFreqDefineType.FoffsetMode_SeciallyDefined:
                    return _entireCarrierInfo.Carriers[bound].StopFrequencyDefinedByFoffsetRAT;
                case OffsetFreqDefineType.FoffsetMode_DefinedByChannel:
                default:
                    return _entireCarrierInfo.Carriers[bound].ChSpacingStopFrequency;
            }
        }

        /// <summary>
        /// Mirrors UpperSideBoundaryFreq for the carrier at LowerCarrierIndex, returning start
        /// frequencies in place of stop frequencies.
        /// </summary>
        public double LowerSideBoundaryFreq(OffsetFreqDefineType offsetType)
        {
            int bound = _entireCarrierInfo.LowerCarrierIndex;

            switch (offsetType)
            {
                case OffsetFreqDefineType.FoffsetMode_DefinedByRat:
                case OffsetFreqDefineType.FoffsetMode_SeciallyDefined:
                    return _entireCarrierInfo.Carriers[bound].StartFrequencyDefinedByFoffsetRAT;
                case OffsetFreqDefineType.FoffsetMode_DefinedByChannel:
                default:
                    return _entireCarrierInfo.Carriers[bound].ChSpacingStartFrequency;
            }
        }

        public int NumParameterSets
        {
            get
            {
                // Returns the Value of the same parameter that NumOfCarriers returns as an object.
                return _data.SafeGet<IIntParameter>("NumComponentCarriers").Value;
            }
        }

        public bool IsAllocationContiguous
        {
            get
            {
                // The enum Value is cast to LteAdvCarrierAllocType, so any allocation other than
                // Contiguous gives false.
                LteAdvCarrierAllocType allocType = (LteAdvCarrierAllocType)_data.SafeGet<IEnumParameter>("CarrierAllocation").Value;

                return allocType == LteAdvCarrierAllocType.Contiguous;
            }
        }

        /// <summary>
        /// These properties pass through values held by the carrier info without changing them.
        /// </summary>
        public double ChanPowerSpan
        {
            get { return _entireCarrierInfo.ChpSpan; }
        }

        public double ChanPowerCenterFreq
        {
            get { return _entireCarrierInfo.ChpCenterFrequency; }
        }

        public double McRFBW
        {
            get { return _entireCarrierInfo.RFBW; }
        }

        public double McRFBWCenterFreq
        {
            get { return _entireCarrierInfo.RFBWCenterFrequency; }
        }

        public double AcpCarriersSpan
        {
            get { return _entireCarrierInfo.AcpCarriersSpan; }
        }

        /// <summary>
        /// Channel spacing of the carrier at UpperCarrierIndex, the same carrier that
        /// UpperSideBoundaryFreq reads.
        /// </summary>
        public double UpperCarrierChanSpacing
        {
            get
            {
                int carrierIndex = _entireCarrierInfo.UpperCarrierIndex;
                return _entireCarrierInfo.Carriers[carrierIndex].ChannelSpacing;
            }
        }

        /// <summary>
        /// Channel spacing of the carrier at LowerCarrierIndex, the carrier that
        /// LowerSideBoundaryFreq reads.
        /// </summary>
        public double LowerCarrierChanSpacing
        {
            get
            {
                int carrierIndex = _entireCarrierInfo.LowerCarrierIndex;
                return _entireCarrierInfo.Carriers[carrierIndex].ChannelSpacing;
            }
        }

        /// <summary>
        /// This flag and the two that follow are constant true for this adapter.
        /// </summary>
        public bool PsdVisible
        {
            get
            {
                return true;
            }
        }

        public bool PowerSummaryVisible
        {
            get
            {
                return true;
            }
        }

        public bool AggregatedChanBwSupported
        {
            get
            {
                return true;
            }
        }
    }
}
