// Stand-in of the analyzer host's measurement libraries: the carrier-info bases and the adapter interface that
// the multi-carrier measurements read, the two NR5G measurements (their signal processing runs on the analyzer's
// hardware, so they are plain), the NR5G-shared dependency infos, and the host's enums. Only what the mode calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.Application;
using Agilent.SA.Framework.Core;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.Interfaces;
using Agilent.SA.Measurements.Interfaces.MultiCarrier;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;
using Keysight.SA.Data.Validators;

namespace Agilent.SA.Types
{
	public enum RadioDevice { BTS, MS }
	public enum ExtGain { BTS, MS }
	public enum LteLinkType { Downlink, Uplink }
	public enum LteBWType { MHZ_5, MHZ_20 }
	public enum OnOffAuto { Off, On, Auto }
	public enum DataSourceSoapp { Inputs, None }
	public enum SignalInput { RfInput }
	public enum LteAdvCarrierAllocType { Contiguous, NonContiguous }
	public enum LteUlDlAllocationType { Config0, Config1, Config2, Config3, Config4, Config5, Config6 }
	public enum LteDwGPUpConfigType { Config0, Config1, Config2, Config3, Config4, Config5, Config6, Config7, Config8, Config9 }
	public enum LteAdvComponentCarrier { CC0, CC1, CC2, CC3, CC4, CC5, CC6, CC7, CC8, CC9, CC10, CC11, CC12, CC13, CC14, CC15 }
}

namespace Agilent.SA.Types.ValueSet
{
	public class DataRegistersStep
	{
		public DataRegistersStep(int count) { }
	}
}

namespace Agilent.SA.Measurements.Interfaces
{
	public enum OffsetFreqDefineType { FoffsetMode_DefinedByRat, FoffsetMode_DefinedByChannel, FoffsetMode_SeciallyDefined }
}

namespace Agilent.SA.Measurements.Interfaces.MultiCarrier
{
	/// <summary>The carrier layout as the host's multi-carrier measurements ask for it.</summary>
	public interface ICommonParametersAdapter
	{
		IEnumParameter LinkDirection { get; }
		IFrequencyParameter CenterFreqOffset { get; }
		IFrequencyParameter CarrierRefFreq { get; }
		IIntParameter NumOfCarriers { get; }
		int NumOfActiveCarriers { get; }
		object SelectedCarrier { get; }
		IFrequencyParameterArray CarrierFreqOffsetArray { get; }
		IBooleanParameterArray CarrierStateArray { get; }
		IFrequencyParameter RFBWCenterFrequencyParameter(IDataDictionary measDataDic);
		bool InterferencePresent { get; }
		double InterferenceStartFrequency { get; }
		double InterferenceStopFrequency { get; }
		double CarrierChpIntegBw(int index);
		string CarrierChpIntegBwText(int index);
		double CarrierFreq(int index);
		bool CarrierState(int index);
		string CarrierAbsFreqFormattedValue(int index);
		double CarrierBW(int index);
		string CarrierBWText(int index);
		string CarrierParamSetName(int index);
		string CarrierRadioFormat(int index);
		string CarrierAttributeAnnotation(int index);
		string CarrierName(int index);
		double CarrierACPMeasNoiseBW(int index);
		string CarrierACPMeasNoiseBWText(int index);
		string CarrierSEMIntegBWText(int index);
		string CarrierRRCFilterStateText(int index);
		double CarrierSEMIntegBW(int index);
		int CarrierSubblockIndex(int index);
		double SubblockGap(int lowerSubBlockIndex);
		double SubblockBw(int subBlockIndex);
		double SubblockCenterFreq(int subBlockIndex);
		bool IsSubblockGapExists { get; }
		List<int?> LowerSubblockCarrierIndicies { get; }
		List<int?> UpperSubblockCarrierIndicies { get; }
		int LowestCarrierIndexInLowerSB { get; }
		int HighestCarrierIndexInLowerSB { get; }
		int LowestCarrierIndexInUpperSB { get; }
		int HighestCarrierIndexInUpperSB { get; }
		IEnumParameter DemodLteBw(int paramSetIndex);
		double UpperSideBoundaryFreq(OffsetFreqDefineType offsetType);
		double LowerSideBoundaryFreq(OffsetFreqDefineType offsetType);
		int NumParameterSets { get; }
		bool IsAllocationContiguous { get; }
		double ChanPowerSpan { get; }
		double ChanPowerCenterFreq { get; }
		double McRFBW { get; }
		double McRFBWCenterFreq { get; }
		double AcpCarriersSpan { get; }
		double UpperCarrierChanSpacing { get; }
		double LowerCarrierChanSpacing { get; }
		bool PsdVisible { get; }
		bool PowerSummaryVisible { get; }
		bool AggregatedChanBwSupported { get; }
	}
}

namespace Agilent.SA.Measurements
{
	public enum NR5GBWType { MHZ_5, MHZ_20 }

	public abstract class SingleCarrierInfo
	{
		public abstract bool MeasureOn { get; }
		public abstract double CarrierFreqOffset { get; }
		public abstract double CarrierFrequency { get; }
		public abstract double CarrierFreqStart { get; }
		public abstract double CarrierFreqStop { get; }
		public abstract string CarrierAbsFreqFormattedValue { get; }
		public abstract double Foffset_RAT { get; }
		public abstract double ChpIntegBw { get; }
		public abstract string ChpIntegBWText { get; }
		public abstract double SEM_IntegBW { get; }
		public abstract double ACPMeasNoiseBW { get; }
		public abstract string ACPMeasNoiseBWText { get; }
		public abstract string CarrierBWText { get; }
		public abstract string SEM_IntegBWText { get; }
		public abstract bool SEM_Method { get; }
		public abstract double SEM_rbw { get; }
		public abstract double CHP_rbw { get; }
		public abstract int Index { get; }
		public abstract double ChannelSpacing { get; }
		public abstract double Foffset_OBW { get; }
		public abstract int SubBlockIndex { get; }
		public abstract double StartFrequencyDefinedByFoffsetRAT { get; }
		public abstract double StopFrequencyDefinedByFoffsetRAT { get; }
		public abstract double ChSpacingStartFrequency { get; }
		public abstract double ChSpacingStopFrequency { get; }
		public abstract double ChpIntegBandStartFrequency { get; }
		public abstract double ChpIntegBandStopFrequency { get; }
		public abstract double SEMIntegBandStartFrequency { get; }
		public abstract double SEMIntegBandStopFrequency { get; }
		public abstract bool NarrowBwCarrier { get; }
		public abstract LteBWType LteBw { get; }
		public abstract NR5GBWType NR5GBw { get; }
		public abstract double LteBwValue { get; }
		public abstract string RRCFilterStateText { get; }
		public abstract string MeasureCarrierText { get; }
	}

	public abstract class EntireCarrierInfo
	{
		public abstract IList<SingleCarrierInfo> Carriers { get; }
		public abstract List<int> LteAdvAscendingOrderCarrierIndexList { get; }
		public abstract IList<SingleCarrierInfo> GetSubblockCarrierInfos(int subblockIndex);
		public abstract SingleCarrierInfo GetSubblockLowestCarrierInfo(int subblockIndex);
		public abstract SingleCarrierInfo GetSubblockHighestCarrierInfo(int subblockIndex);
		public abstract void CreateLteAdvAscendingOrderEntireCarrierInfo();
		public abstract int NumberOfCarriers { get; }
		public abstract int NumberOfActiveCarriers { get; }
		public abstract SingleCarrierInfo FirstActiveCarrier { get; }
		public abstract int UpperCarrierIndex { get; }
		public abstract int UpperActiveCarrierIndex { get; }
		public abstract int LowerCarrierIndex { get; }
		public abstract int LowerActiveCarrierIndex { get; }
		public abstract bool InterferencePresent { get; }
		public abstract double InterferenceStartFrequency { get; }
		public abstract double InterferenceStopFrequency { get; }
		public abstract double CarrierRefFrequency { get; }
		public abstract double CenterFrequency { get; }
		public abstract double RFBW { get; }
		public abstract double RFBWCenterFrequency { get; }
		public abstract string FrequencyFormattedValue(double value);
		public abstract string RFBWMHz { get; }
		public abstract double RFBWCenteredAtReferenceFrequency { get; }
		public abstract double ActiveCarriersChanBW { get; }
		public abstract double ChpSpan { get; }
		public abstract double AcpCarriersSpan { get; }
		public abstract double ChpCenterFrequency { get; }
		public abstract bool NarrowCarriersIncluded { get; }
		public abstract bool NarrowCarrierUppermost { get; }
		public abstract bool NarrowCarrierLowermost { get; }
		public abstract SingleCarrierInfo GetHighestActiveCarrierInfo();
		public abstract SingleCarrierInfo GetLowestActiveCarrierInfo();
		public abstract SingleCarrierInfo GetSubblockLowestActiveCarrierInfo(int subblockIndex);
		public abstract SingleCarrierInfo GetSubblockHighestActiveCarrierInfo(int subblockIndex);
		public abstract bool CheckAllCarriersDisable();
		public abstract bool CheckSubblockAllCarriersDisable(int subblockIndex);
		public abstract double SubBlockLowerEdge(int subBlockIndex);
		public abstract double SubBlockUpperEdge(int subBlockIndex);
		public abstract double SubBlockBw(int subBlockIndex);
		public abstract double SubBlockCenterFreq(int subBlockIndex);
		public abstract double SubBlockGap(int lowerSubBlockIndex);
		public abstract double MaxNominalGB { get; }
		public abstract double SEMTotalIntegBW { get; }
	}

	public class MeasConfig
	{
		public bool SupportAmpcor { get; set; }
		public bool SupportBBIQ { get; set; }
		public bool SupportAuxWB { get; set; }
		public bool SupportMPAdapterAmpcor { get; set; }
	}

	public class WaveformMeasConfig : MeasConfig { }

	/// <summary>A measurement: a name, a SCPI name, pause and resume, and a dictionary of its own, saved and recalled.</summary>
	public abstract class MeasurementBase : IMeasurement
	{
		protected MeasurementBase(string name, string scpiName, IApplication application)
		{
			Name = name;
			ScpiName = scpiName;
			DataDictionary = new DataDictionary(name) { Parent = application.DataDictionary };
		}

		public string Name { get; }
		public string ScpiName { get; }
		public IDataDictionary DataDictionary { get; }
		public bool IsPaused { get; private set; }

		public void Pause() => IsPaused = true;
		public void Resume() => IsPaused = false;
		public void RecallingState(Hashtable table) => ((ISaveRecallable)DataDictionary).SetDataCollection(table);
		public void ConstructRelationWithMac(string moduleName) { }

		/// <summary>The host stand-in has no WinForms front panel.</summary>
		public static bool IsWpfPresentation() => true;
	}

	/// <summary>Collected, adds "Calculate Climits Fail"; its query :CALCulate:CLIMits:FAIL? reads it.</summary>
	public class CalcClimitsFail : ICollectable
	{
		private IBooleanParameter _fail;

		public void Collect(IDataDictionary dictionary, ScpiExtender scpiExtender)
		{
			_fail = new BooleanParameter("Calculate Climits Fail", true);
			dictionary.Add(_fail.Name, _fail);
		}

		public void AddScpi(ScpiTree tree)
		{
			DataElement result = new DataElement(false);
			tree.GetOrAddNode(":CALCulate:CLIMits:FAIL").Query = new ScpiQuery(null, new QueryUIAction(new Func<bool>(() => _fail.Value), result), new ScpiNumericParameter<bool>(result));
		}
	}

	public class NoiseReducParamEvents { }

	public class CorrectionStateDepInfo : DependencyInfo
	{
		public CorrectionStateDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class MPAdapterCorrectionStateDepInfo : DependencyInfo
	{
		public MPAdapterCorrectionStateDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}
}

namespace Agilent.SA.Measurements.Ampd
{
	/// <summary>:CALCulate:DATA&lt;n&gt;:PEAK? answers the peak of the current measurement's trace n ("Trace&lt;n&gt;").</summary>
	public class CalcDataCompPeak
	{
		private readonly IApplication _application;

		public CalcDataCompPeak(IApplication application)
		{
			_application = application;
		}

		public void AddScpi(ScpiTree tree)
		{
			NumericSuffixDataElement trace = new NumericSuffixDataElement(1);
			tree.GetOrAddNode(":CALCulate:DATA<1,6>").NumericSuffix = trace;
			DataElement peak = new DataElement(double.NaN);
			tree.GetOrAddNode(":CALCulate:DATA<1,6>:PEAK").Query = new ScpiQuery(null, new QueryUIAction(new Func<int, double>(Peak), peak, trace), new ScpiNumericParameter<double>(peak));
		}

		private double Peak(int trace)
		{
			double[] data = _application.CurrentMeasurement.DataDictionary.SafeGet<double[]>("Trace" + trace);
			if (data == null || data.Length == 0)
				throw new ScpiException(-230, "Data corrupt or stale");
			return data.Max();
		}
	}
}

namespace Agilent.SA.Measurements.Pow
{
	public class CellCommCenterFrequencyStepProvider : IStepProvider
	{
		public CellCommCenterFrequencyStepProvider(IDataDictionary dataDictionary) { }
	}

	public class CellCommCenterFrequencyRpgProvider : IRpgProvider
	{
		public CellCommCenterFrequencyRpgProvider(IDataDictionary dataDictionary, double step) { }
	}

	public class MechAttenStepProvider : IStepProvider
	{
		public MechAttenStepProvider(IRelativeAmplitudeParameter stepSize) { }
	}

	public class MechAttenRpgProvider : IRpgProvider
	{
		public MechAttenRpgProvider(IRelativeAmplitudeParameter stepSize) { }
	}

	public class MechAttenQuantizationProvider : IEntryQuantizer
	{
		public MechAttenQuantizationProvider(IRelativeAmplitudeParameter stepSize) { }
	}
}

namespace Agilent.SA.Measurements.Acpr
{
	public class NR5GAcpr : MeasurementBase
	{
		public NR5GAcpr(IApplication application, MeasConfig config) : base("ACP", "ACP", application) { }

		public void SetupHandler(bool immediateSweepAllowed, bool supportsCarrierSetup, int carrierIndex, bool zeroSpan, OnOffAuto noiseCorrection) { }
	}
}

namespace Agilent.SA.Measurements.NR5GEvm
{
	public class NR5GEvmMeasurement : MeasurementBase, Xsa.Measurement.Core.IIQCaptureMeasurement
	{
		public NR5GEvmMeasurement(string name, string scpiName, IApplication application, MeasConfig config) : base(name, scpiName, application) { }
	}
}

namespace Agilent.SA.Measurements.LtePvT
{
	public class LteAdvPvTMeasurement : MeasurementBase
	{
		public LteAdvPvTMeasurement(IApplication application) : base("Power vs Time", "PVT", application) { }
	}
}

namespace Agilent.SA.Measurements.LteAdvEvmCommon
{
	public enum SpectrumOrderType { Normal, Inverted }
}

namespace Agilent.SA.Measurements.VSA
{
	public enum SpectrumOrderType { Normal, Inverted }

	public static class NameStringMeas
	{
		public const string MirrorSpectrum = "MirrorSpectrum";
	}

	public static class NameStringMarker
	{
		public const string NumMarkers = "NumMarkers";
	}

	public static class NameStringTrace
	{
		public const string NumTraces = "NumTraces";
	}

	public static class NameStringApp
	{
		public const string NumDataRegisters = "NumDataRegisters";
		public const string StepDataRegisters = "StepDataRegisters";
	}

	public static class VsaMeasurementSuper
	{
		public const int MAX_NUM_TRACE_COUNT = 6;
	}

	public class PureSuperiorDepInfo : DependencyInfo
	{
		public PureSuperiorDepInfo(IDataDictionary dataDictionary, string parameterName) : base(dataDictionary) { }
	}
}

namespace Agilent.SA.Common.DR
{
	public class PureSuperiorDepInfo : DependencyInfo
	{
		public PureSuperiorDepInfo(IDataDictionary dataDictionary, string parameterName, bool presetOnChange) : base(dataDictionary) { }
	}
}

namespace Agilent.SA.Measurements.NR5GCommon
{
	public static class SAMParameterNameString
	{
		public const string SelectedRowNum = "SelectedRowNum";
	}

	public class NR5GSAMManager
	{
		public NR5GSAMManager(IDataDictionary dataDictionary) { }
	}

	/// <summary>Keeps "SubBlockBandWidth" and "SubBlockCenterFreq" (element k-1 holds sub-block k) and "SubBlockGap"
	/// equal to what "CommonParametersAdapterRef" answers.</summary>
	public class SubBlockDepInfo : DependencyInfo
	{
		public SubBlockDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }

		public override void Resolve()
		{
			ICommonParametersAdapter adapter = DataDictionary.SafeGet<ICommonParametersAdapter>("CommonParametersAdapterRef");
			IFrequencyParameterArray bandwidths = DataDictionary.SafeGet<IFrequencyParameterArray>("SubBlockBandWidth");
			IFrequencyParameterArray centers = DataDictionary.SafeGet<IFrequencyParameterArray>("SubBlockCenterFreq");
			for (int subBlock = 1; subBlock <= 2; subBlock++)
			{
				bandwidths[subBlock - 1].Value = adapter.SubblockBw(subBlock);
				centers[subBlock - 1].Value = adapter.SubblockCenterFreq(subBlock);
			}
			DataDictionary.SafeGet<IFrequencyParameter>("SubBlockGap").Value = adapter.SubblockGap(1);
		}
	}

	public class NumberOfComponentCarriersDepInfo : DependencyInfo
	{
		public NumberOfComponentCarriersDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class SelectedComponentCarrierDepInfo : DependencyInfo
	{
		public SelectedComponentCarrierDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class ComponentCarrierFreqOffsetDepInfo : DependencyInfo
	{
		public ComponentCarrierFreqOffsetDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class DemodBWDepInfo : DependencyInfo
	{
		public DemodBWDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class CarrierRefFrequencyDepInfo : DependencyInfo
	{
		public CarrierRefFrequencyDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class AppCenterFrequencyDepInfo : DependencyInfo
	{
		public AppCenterFrequencyDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class CenterFrequencyAutoDepInfo : DependencyInfo
	{
		public CenterFrequencyAutoDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class CenterFrequencyOffsetDepInfo : DependencyInfo
	{
		public CenterFrequencyOffsetDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class NR5GRFBWDepInfo : DependencyInfo
	{
		public NR5GRFBWDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class TddConfigRelativeToComponentCarrierDepInfo : DependencyInfo
	{
		public TddConfigRelativeToComponentCarrierDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class MultiCarrierArrayDepInfo : DependencyInfo
	{
		public MultiCarrierArrayDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class RadioDeviceDepInfo : DependencyInfo
	{
		public RadioDeviceDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class PresetToStandardDepInfo : DependencyInfo
	{
		public PresetToStandardDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class TddLteAdvUlDlAllocationDepInfo : DependencyInfo
	{
		public TddLteAdvUlDlAllocationDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}

	public class TddLteAdvDwGPUpConfigDepInfo : DependencyInfo
	{
		public TddLteAdvDwGPUpConfigDepInfo(IDataDictionary dataDictionary) : base(dataDictionary) { }
	}
}

namespace Xsa.Measurement.Core
{
	/// <summary>A measurement that captures IQ data.</summary>
	public interface IIQCaptureMeasurement : IMeasurement { }
}
