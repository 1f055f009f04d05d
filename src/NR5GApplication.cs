using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;
using Keysight.SA.Data.Serializers;
using Keysight.SA.Data.Validators;
using Keysight.SA.Data.Custom;
using Agilent.SA.Application;
using Agilent.SA.Application.Pow;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Acpr;
using Agilent.SA.Measurements.Ampd;
using Agilent.SA.Measurements.Pow;
using Agilent.SA.Measurements.NR5GEvm;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.LtePvT;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Types.ValueSet;
using Agilent.SA.Utils;
using Agilent.SA.Measurements.NR5GCommon;
using Xsa.Measurement.Core;

namespace Agilent.SA.NR5G
{
	// Summary description for NR5GApplication.
	public class NR5GApplication : ApplicationBase
	{
		#region Private Member Variables...
		private const int MAX_NUM_OF_TRACE_INDEX = 50;
		public const double DIVS_TO_CENTER_FREQ_STEP = 1000;
		public const double STEP_CENTER_FREQ_STEP = 10000;
		public const double  RPG_CENTER_FREQ_STEP = 1000;
		private const int NUM_MARKERS = 12;
		private const int NUM_DATAREGISTERS = 8;
		private const double DefaultValueACPNoiseBwBs = 4.515e+6;
		private const double DefaultValueSEMIntegBwBs = 4.515e+6;
		private const double DefaultValueCHPIntegBw = 5.0e+6;
		private const double DefaultValueACPNoiseBwMs = 4.5e+6;
		private const double DefaultValueSEMIntegBwMs = 4.5e+6;

		private const double MaxValueACPNoiseBw = 20.0e+6;
		private const double MaxValueSEMIntegBw = 20.0e+6;
		private const double MaxValueCHPIntegBw = 20.0e+6;
		private const double MinValueACPNoiseBw = 0.1e+6;
		private const double MinValueSEMIntegBw = 0.1e+6;
		private const double MinValueCHPIntegBw = 0.1e+6;

		private IMessageService _msgService;

		private bool _isPresetting = false;
		private IRelativeAmplitudeParameter m_peakToMeanRatio;
		private IEnumParameter m_optAttenMinClip;
		private IEnumParameter<ExtGain> m_extGainValueSelect;
		private IOnOffParameter m_noiseFloorExtension;
		private NoiseReducParamEvents m_noiseReducParamEvents;
		private IEnumParameter<RadioDevice> m_radioDevice;

		private IBooleanParameter m_calcClimitsFailResult;
		private IFrequencyParameter m_centerFreqOffset;
		private CalcDataCompPeak m_calcDataCompPeak;
		private CalcClimitsFail m_calcClimitsFail;
        private IEnumParameter m_dataSource;
		#endregion Private Member Variables

		#region Properties

		private NR5GAcpr m_acprMeasurement;
		private NR5GEvmMeasurement m_nr5gEvmMeasurement;

		public NR5GEvmMeasurement NR5GEvmMeasurement
		{
			get { return m_nr5gEvmMeasurement; }
			set { m_nr5gEvmMeasurement = value; }
		}

        #endregion Properties

        #region Constructors...
        public NR5GApplication()
		{
			ApplicationName = "NR5G";
			LegacyApplicationName = "NR5G";
			HelpContext = -1; // Set to be the default help file.

			using (StateFactoryManager factoryMgr = new StateFactoryManager(DataDictionary, _scpiExtender))
			{
				InitializeComponent(factoryMgr);
			}	
		}

		/// <summary>
		/// Creates the mode's own parameters: the carrier layout, its sub-blocks and interference
		/// settings, the radio device, the link type and the data source. Defaults describe one measured
		/// 5 MHz carrier on a BTS.
		/// </summary>
		private void InitializeComponent(StateFactoryManager factoryMgr)
		{
			int maxCc = ApplicationFramework.MaxComponentCarriers;
			factoryMgr.CreateFrequencyParameter("CenterFreqOffset", 0, -1e12, 1e12);
			factoryMgr.CreateFrequencyParameter("CarrierRefFreq", 1e9, 0, 1e12);
			factoryMgr.CreateFrequencyParameter("NR5GRFBWCenterFrequency", 1e9, 0, 1e12);
			factoryMgr.CreateFrequencyParameter("FrequencyValueFormatter", 0, -1e12, 1e12);
			factoryMgr.CreateIntParameter("NumComponentCarriers", 1, 1, maxCc);
			factoryMgr.CreateEnumParameter("SelectedComponentCarrier", LteAdvComponentCarrier.CC0);
			factoryMgr.CreateBooleanParameterArray("MeasureCarrier", maxCc, true);
			factoryMgr.CreateFrequencyParameterArray("ComponentCarrierFreqOffsetArray", maxCc, 0, -1e10, 1e10);
			factoryMgr.CreateEnumParameterArray("MccMeasCcBWArray", maxCc, NR5GBWType.MHZ_5);
			factoryMgr.CreateEnumParameterArray("ModeDemodMirrorSpectrumArray", maxCc, Measurements.LteAdvEvmCommon.SpectrumOrderType.Normal);
			factoryMgr.CreateEnumParameterArray("ModeUlDlAlloc", maxCc, LteUlDlAllocationType.Config0);
			IEnumParameterArray dwGPUpLenConfig = factoryMgr.CreateEnumParameterArray("ModeDwGPUpLenConfig", maxCc, LteDwGPUpConfigType.Config0);
			for (int i = 0; i < maxCc; i++)
				SetDwGPUpLenConfigState(dwGPUpLenConfig[i]);
			factoryMgr.CreateFrequencyParameterArray("SubBlockBandWidth", maxCc, DefaultValueCHPIntegBw, -1e10, 1e10);
			factoryMgr.CreateFrequencyParameterArray("SubBlockCenterFreq", maxCc, 1e9, -1e10, 1e10);
			factoryMgr.CreateFrequencyParameter("SubBlockGap", 0, -1e10, 1e10);
			factoryMgr.CreateEnumParameter("CarrierAllocation", NR5GCarrierAllocType.Contiguous);
			factoryMgr.CreateEnumParameter("AllocationBreakPoint", LteAdvComponentCarrier.CC0);
			factoryMgr.CreateBooleanParameter("InterferencePwrPresent", false);
			factoryMgr.CreateFrequencyParameter("InterferenceSpan", DefaultValueCHPIntegBw, 0, 1e10);
			factoryMgr.CreateEnumParameter("InterferenceRegion", NR5GInterferenceRegionType.Inside);
			factoryMgr.CreateEnumParameter("InterferenceOffsetSide", NR5GInterferenceOffsetSide.UpperSide);
			factoryMgr.CreateFrequencyParameter("InterferenceFreqOffset", 0, -1e10, 1e10);
			factoryMgr.CreateEnumParameter("Radio Device", RadioDevice.BTS);
			factoryMgr.CreateEnumParameter("DemodLinkType", LteLinkType.Downlink);
			m_extGainValueSelect = factoryMgr.CreateEnumParameter("ExtGainValueSelect", ExtGain.BTS);
			m_dataSource = factoryMgr.CreateEnumParameter("DataSource", DataSourceSoapp.Inputs);
			m_calcClimitsFail = new CalcClimitsFail();
			m_calcDataCompPeak = new CalcDataCompPeak(this);
		}
		#endregion Constructors

		#region Public Methods...

		/// <summary>
		/// Called via DataCollector.  Go get the platform variables, whatever they may be
		/// </summary>
		/// <param name="appInfo">Application Info</param>
		/// <param name="measName">Measurment Definition Name</param>
		/// <remarks>Called via DataCollector.  Go get the platform variables, whatever they may be</remarks>
		public override void Initialize(IApplicationInfo appInfo, string measName)
		{
			base.Initialize(appInfo, measName);

			GetPlatformInformation();

			AssemblySettings asmSettings = new AssemblySettings();
			string macPortHostSetting = asmSettings["macFactoryPort"];
			string macHostHostSetting = asmSettings["macFactoryHost"];
			string macFactoryMode = asmSettings["macFactoryMode"];
			string appVersion = asmSettings["ApplicationVersion"];
			string macModuleName = "NR5G." + appVersion;

			_msgService = InstrumentServiceProvider.GetService<IMessageService>();

			// The per-carrier power parameter sets are built before the measurements are
			// constructed, and InitializeAppParamDepInfo later looks them up by name.
			InitializePowerMeasurementParameters();

			// The carrier info must be in the dictionary before the adapter and the measurements
			// are created, because both receive or look up "EntireCarrierInfo".
			NR5GEntireCarrierInfo ecInfo = new NR5GEntireCarrierInfo(this, ApplicationFramework.MaxComponentCarriers);
			this.DataDictionary.Add("EntireCarrierInfo", ecInfo);

			NR5GParametersAdapter commonParamAdapter = new NR5GParametersAdapter(DataDictionary, ecInfo);
			 DataDictionary.Add("CommonParametersAdapterRef", commonParamAdapter);

			m_acprMeasurement = new NR5GAcpr(this, CreateMeasConfig());
			m_acprMeasurement.ConstructRelationWithMac(macModuleName);
			m_acprMeasurement.SetupHandler(IsImmSweepAllowed, true, 0, false, OnOffAuto.Off);
			AddMeasurement(m_acprMeasurement);

			InitVsaApplicationCommon(DataDictionary);
			var measConfig = CreateIqMeasConfig();
			measConfig.SupportAuxWB = true;
			measConfig.SupportAmpcor = true;
			measConfig.SupportMPAdapterAmpcor = true;
			m_nr5gEvmMeasurement = new NR5GEvmMeasurement("Modulation Analysis", "EVM", this, measConfig);
			m_nr5gEvmMeasurement.ConstructRelationWithMac(macModuleName);
			AddMeasurement(m_nr5gEvmMeasurement);

			bool isNR5GRAdioLicenseRestricted = false;
			bool isNsaNr5GeprLicenseRestricted = false;
			bool nr5GRadioOrAcpLicenseRestricted = LicenseUtil.IsRadioDeviceRestricted(out isNR5GRAdioLicenseRestricted, out isNsaNr5GeprLicenseRestricted);			
			// The modulation analysis measurement is the default when measName does not select a
			// measurement.
			SetDefaultOrSelectedMeasurement(m_nr5gEvmMeasurement, measName);

			InitializeSerializers();
			InitializeParameterSharing();
			InitializeSharedParameters();
			InitializeRFBurstTriggerLevel();

			// The fail-result parameter can only be fetched after Collect has registered
			// "Calculate Climits Fail".
			DataCollector.Collect(m_calcClimitsFail, this, false, ScpiExtender);
			m_calcClimitsFailResult = DataDictionary["Calculate Climits Fail"] as IBooleanParameter;
			MeasurementSwappedEvent += this.OnMeasurementSwitched;

            //Call class to load config dependancy elements.
            FixedCfStepHelper.ConfigDepInfo(this);

            // Dependency infos must all be added before DependencyResolver.Init runs.
            InitializeAppParamDepInfo();
			DependencyResolver.Init();

			// The radio-device handler is attached last, after every parameter it writes to has
			// been created.
			InitializeEvents();
		}

		bool IsImmSweepAllowed
		{
			get
			{
				Hashtable localPlatformDb = DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
				// Immediate sweep is allowed only when the platform reports that the LO cannot
				// sweep. The cast throws if the "LOCanSweep" entry is absent.
				if (!(bool)localPlatformDb["LOCanSweep"])
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		MeasConfig CreateMeasConfig()
		{
			MeasConfig measConfig = new MeasConfig();
			measConfig.SupportAmpcor = true;
			return measConfig;
		}

		MeasConfig CreateIqMeasConfig()
		{
			MeasConfig config = CreateMeasConfig();
			config.SupportBBIQ = true;
			return config;
		}

        WaveformMeasConfig CreateWaveformMeasConfig()
        {
            var config = new WaveformMeasConfig();
            config.SupportAmpcor = true;
            return config;
        }			

		public override void ContMeas()
		{
			Hashtable localPlatformDb = DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
			// With a single attenuator the base continuous handling applies. Otherwise continuous
			// mode is set here, and the PvT measurement may ask for confirmation first.
			bool singleAtten = (bool)localPlatformDb["SingleAttenuator"];
			// If we are single attenuator, allow Continuous.
			if (singleAtten == true)
			{
				base.ContMeas();
			}
			else
			{
				CurrentMeasurement.Resume();	// Resume trace updating upon any change of continuous.

				// Only the PvT measurement can stay in single mode: in the non-WPF UI the user may
				// cancel the switch. In the WPF UI this branch leaves ContinuousMode unchanged.
				if (CurrentMeasurement is LteAdvPvTMeasurement)
				{
					// PVT is in auto atten mode always and we tell the user to not use continuous in non-windows mode due to the PVT measuremnts need Atten.
					if (!MeasurementBase.IsWpfPresentation())
					{
						// The dialog appears only on a switch from single to continuous; if
						// continuous is already on, it stays on without asking.
						if (!ContinuousMode.Value)
						{
							DialogResult result = MessageBox.Show("Warning!\n\n For optimal dynamic range, the Mechanical Attenuator must change during the measurement cycle.\n This is not allowed in Continuous Mode.\n\n In order to get optimal dynamic range, Please use Single Mode.\n\n Do you still want to go to Continuous mode?\n\n Press OK to enter into Continuous Mode or Cancel(Esc) to stay in Single Mode.\n\n","Continuous Mode is NOT recommended",MessageBoxButtons.OKCancel,MessageBoxIcon.Warning);
							if (DialogResult.OK == result)
								ContinuousMode.Value = true;
							else
								ContinuousMode.Value = false;
						}
						else
							ContinuousMode.Value = true;
					}
				}
				else
					ContinuousMode.Value = true;	
			}
		}

		/// <summary>
		/// 38 7.7.8.3 *RST
		/// Resets instrument to a factory defined state. Sending *RST is equivalent to power cycling your instrument (except for *RST does not clear the Error Queue or the Event Register or Event Mask).
		/// Command, but also called by SA Shell Preset.
		/// </summary>
		public override void Preset(bool ieee)
		{
			// This guard blocks re-entry while base.Preset runs, so a preset triggered from inside
			// it returns at once. The finally block clears the flag even when the preset throws,
			// so later presets still run.
			if (_isPresetting)
				return;

			try
			{
				_isPresetting = true;
				base.Preset(ieee);
			}
			finally
			{
				_isPresetting = false;
			}
		}
		#endregion Public Methods

		#region Core RFBurstTriggerLevel
		private void InitializeRFBurstTriggerLevel()
		{
			double defaultRFBLevel = -40.0;
			ISystemApplication systemService = InstrumentServiceProvider.GetService<ISystemApplication>();
			string model = systemService.Model;
			if (model.ToUpper().StartsWith("M90XA"))
			{
				defaultRFBLevel = -40.0;
			}
			if (DataDictionary.Contains("RFBurst Trigger Level Abs"))
			{
				DataDictionary.SafeGet<IAmplitudeParameter>("RFBurst Trigger Level Abs").DefaultValue = defaultRFBLevel;
				DataDictionary.SafeGet<IAmplitudeParameter>("RFBurst Trigger Level Abs").Value = defaultRFBLevel;
			}
			if (DataDictionary.Contains("RFBurst Trigger Level Abs Hw"))
			{
				DataDictionary.SafeGet<IAmplitudeParameter>("RFBurst Trigger Level Abs Hw").DefaultValue = defaultRFBLevel;
				DataDictionary.SafeGet<IAmplitudeParameter>("RFBurst Trigger Level Abs Hw").Value = defaultRFBLevel;
			}
		}

		#endregion

		#region PvT related
		/// <summary>
		/// Query the platform, so we know what options are available
		/// </summary>
		private void GetPlatformInformation()
		{
			Hashtable localPlatformDb = DataDictionary.SafeGet<Hashtable>("PlatformDatabase");

			localPlatformDb["CFDefault"] = 1e9; //Workaround : make scpi :sys cf to 1 Ghz to skip device on start issue in init ftest

			double freqMinAdjusted = (double)localPlatformDb["FreqMin"];
			double freqMaxAdjusted = (double)localPlatformDb["FreqMax"];
			m_centerFreqOffset = DataDictionary.SafeGet<IFrequencyParameter>("CenterFreqOffset");
			// The offset range is symmetric and spans the full tuning range. For example, with
			// FreqMin 2 Hz and FreqMax 26.5e9 Hz the offset runs from -(26.5e9 - 2) to +(26.5e9 -
			// 2).
			m_centerFreqOffset.MaxValue = freqMaxAdjusted - freqMinAdjusted;
			m_centerFreqOffset.MinValue = -m_centerFreqOffset.MaxValue;

			ILogicalLicenseHandler logHandle = LicenseHandlerHelper.GetLicenseHandler();
			ILogicalLicenseInfo logDisp = logHandle.GetLicenseInfo("Skeleton Application");
		}

		/// <summary>
		/// Initialize events
		/// </summary>
		private void InitializeEvents()
		{
			m_radioDevice = DataDictionary.SafeGet<IEnumParameter<RadioDevice>>("Radio Device");
			m_radioDevice.ValueChanged += new EventHandler(DeviceSelection_ValueChanged);
		}

		void InitVsaApplicationCommon(IDataDictionary dict)
		{
			dict[NameStringMarker.NumMarkers] = NUM_MARKERS;
			dict[NameStringTrace.NumTraces] = VsaMeasurementSuper.MAX_NUM_TRACE_COUNT;
			dict[NameStringApp.NumDataRegisters] = NUM_DATAREGISTERS;
			dict[NameStringApp.StepDataRegisters] = new DataRegistersStep(NUM_DATAREGISTERS);

		}
		#endregion

		#region signal event handlers
		private void DeviceSelection_ValueChanged(object sender, EventArgs e)
		{
			IEnumParameter extGainEnum = DataDictionary.SafeGet<IEnumParameter>("ExtGainEnum");
			m_radioDevice = DataDictionary.SafeGet<IEnumParameter<RadioDevice>>("Radio Device");
			// Any radio device other than BTS selects the MS external gain. The "ExtGainEnum"
			// mirror is updated only when that entry exists.
			if (m_radioDevice.Value == RadioDevice.BTS)
			{
				m_extGainValueSelect.Value = ExtGain.BTS;
				if (extGainEnum != null)
					extGainEnum.Value = ExtGain.BTS;
			}
			else
			{
				m_extGainValueSelect.Value = ExtGain.MS;
				if (extGainEnum != null)
					extGainEnum.Value = ExtGain.MS;

			}
		}	
		#endregion signal event handlers		

		#region Measurement SCPI Command Sets

		/// <summary>
		/// Create a ParameterSharingTable instance and add it to the sharing group.
		/// </summary>
		private void InitializeParameterSharing()
		{
			_sharingTable.Add(Measurements.VSA.NameStringMeas.MirrorSpectrum, new SharingInfo("[:SENSe]:SPECtrum"));
			_sharingTable.Add("Center Frequency", new SharingInfo(ScpiStrings.SensFreqCent));
			_sharingTable.Add("Center Frequency Step", new SharingInfo(ScpiStrings.SensFreqCentStep));
			_sharingTable.Add("Center Frequency Step State", new SharingInfo(ScpiStrings.SensFreqCentStepAuto));
			_sharingTable.Add("CarrierRefFreq", new SharingInfo("[:SENSe]:CCARrier<>:REFerence"));
			_sharingTable.Add("NR5GRFBWCenterFrequency", new SharingInfo("[:SENSe]:CCARrier<>:RFBWidth:CENTer", null, true, false, null));

			// BackplaneTrigger
			_sharingTable.Add("External Array Trigger Level", new SharingInfo(ScpiStrings.TrigSeqExtLev));
			_sharingTable.Add("External Array Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqExtSlop));
			_sharingTable.Add("External Array Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqExtDel));
			_sharingTable.Add("External Array Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqExtDelStat));
			_sharingTable.Add("External Array Trigger Zero Span Delay Comp", new SharingInfo(ScpiStrings.TrigSeqExtDelComp));

			// VideoTrigger
			_sharingTable.Add("Video Trigger Level", new SharingInfo(ScpiStrings.TrigSeqVidLev));
			_sharingTable.Add("Video Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqVidSlop));
			_sharingTable.Add("Video Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqVidDel));
			_sharingTable.Add("Video Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqVidDelStat));

			// LineTrigger
			_sharingTable.Add("Line Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqLineSlop));
			_sharingTable.Add("Line Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqLineDel));
			_sharingTable.Add("Line Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqLineDelStat));

			// RFBurstTrigger
			_sharingTable.Add("RFBurst Trigger Level Abs", new SharingInfo(ScpiStrings.TrigSeqRfbLevAbs));
			_sharingTable.Add("RFBurst Trigger Level Type", new SharingInfo(ScpiStrings.TrigSeqRfbLevType));
			_sharingTable.Add("RFBurst Trigger Level Rel", new SharingInfo(ScpiStrings.TrigSeqRfbLevRel));
			_sharingTable.Add("RFBurst Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqRfbSlop));
			_sharingTable.Add("RFBurst Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqRfbDel));
			_sharingTable.Add("RFBurst Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqRfbDelStat));
			_sharingTable.Add("RFBurst Trigger Zero Span Delay Comp", new SharingInfo(ScpiStrings.TrigSeqRfbDelComp));
			_sharingTable.Add("RFBurst Trigger Freq Selectivity", new SharingInfo(ScpiStrings.TrigSeqRfbFselStat));
			_sharingTable.Add("RFBurst Trigger Bandwidth", new SharingInfo(ScpiStrings.TrigSeqRfbPath));
			_sharingTable.Add("RFBurst Trigger Bandwidth Auto", new SharingInfo(ScpiStrings.TrigSeqRfbPathAuto));

			//Periodic Timer Trigger
			_sharingTable.Add("Periodic Timer Period", new SharingInfo(ScpiStrings.TrigSeqFramPer));
			_sharingTable.Add("Periodic Timer Offset RUI", new SharingInfo(ScpiStrings.TrigSeqFramAdj, false, true));
			_sharingTable.Add("Periodic Timer Offset MUI", new SharingInfo(ScpiStrings.TrigSeqFramOffs));
            _sharingTable.Add("Periodic Timer Reset Offset Display", new SharingInfo(ScpiStrings.TrigSeqFramOffsDispRes));
			_sharingTable.Add("Periodic Timer Sync Source", new SharingInfo(ScpiStrings.TrigSeqFramSync));
			_sharingTable.Add("GateFrameSyncHoldoff", new SharingInfo(ScpiStrings.TrigSeqFramSyncHold));
			_sharingTable.Add("GateFrameSyncHoldoffState", new SharingInfo(ScpiStrings.TrigSeqFramSyncHoldStat));
			_sharingTable.Add("Periodic Timer Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqFramDel));
			_sharingTable.Add("Periodic Timer Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqFramDelStat));
			_sharingTable.Add("Period Timer RfBurst Trigger Bandwidth", new SharingInfo(ScpiStrings.TrigSeqFramPath));
			_sharingTable.Add("Period Timer RfBurst Trigger Bandwidth Auto", new SharingInfo(ScpiStrings.TrigSeqFramPathAuto));
			//Protocol Trigger
			_sharingTable.Add("Protocol Event Delay", new SharingInfo(ScpiStrings.TrigSeqProtEvtDel));
			_sharingTable.Add("Protocol Event Delay State", new SharingInfo(ScpiStrings.TrigSeqProtEvtDelStat));
            _sharingTable.Add("Protocol ChanDetection Event Delay", new SharingInfo(ScpiStrings.TrigSeqProtChDetDel));
            _sharingTable.Add("Protocol ChanDetection Event Delay State", new SharingInfo(ScpiStrings.TrigSeqProtChDetDelStat));
            _sharingTable.Add("Protocol FrameAligned Event Delay", new SharingInfo(ScpiStrings.TrigSeqProtFrameDel));
            _sharingTable.Add("Protocol FrameAligned Event Delay State", new SharingInfo(ScpiStrings.TrigSeqProtFrameDelStat));
			
            //Auto Trigger
			_sharingTable.Add("Automatic Trigger Time", new SharingInfo(ScpiStrings.TrigSeqAtrTime));
			_sharingTable.Add("Automatic Trigger Time State", new SharingInfo(ScpiStrings.TrigSeqAtrStat));

			//None Trigger
			_sharingTable.Add("Trigger Holdoff", new SharingInfo(ScpiStrings.TrigSeqHold));
			_sharingTable.Add("Trigger Holdoff State", new SharingInfo(ScpiStrings.TrigSeqHoldStat));
			_sharingTable.Add("Trigger Holdoff Type", new SharingInfo(ScpiStrings.TrigSeqHoldType));

			BackplaneTriggerParamSharing.AddSharingInfo(_sharingTable);
			InternalTriggerParamSharing.AddSharingInfo(_sharingTable);
			SteppedBucketsParamSharing.AddSharingInfo(_sharingTable);

			// States
			_sharingTable.Add("Mechanical Atten", new SharingInfo(IoUtils.AttenIsAvailable? ScpiStrings.SensPowRfAtt: String.Empty));
			_sharingTable.Add("Mechanical Atten Auto", new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAttAuto : String.Empty));
			_sharingTable.Add("Electrical Atten", new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfEatt : String.Empty));
			_sharingTable.Add("Electrical Atten State", new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfEattStat : String.Empty));
			_sharingTable.Add("Pre-Adjust Atten", new SharingInfo(ScpiStrings.SensPowRfRangOptAtt));
			_sharingTable.Add("RF Input Range", new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfRangAuto : String.Empty));
			_sharingTable.Add("Mechanical Atten Step Size", new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAttStep : string.Empty));
			_sharingTable.Add("Max Mixer Level", new SharingInfo(ScpiStrings.SensPowRfMixRangUpp));
            _sharingTable.Add("Internal Preamp", new SharingInfo(IoUtils.InternalPreampAvailable ? ScpiStrings.SensPowRfGainStat : string.Empty));
            _sharingTable.Add("Internal Preamp Band", new SharingInfo(IoUtils.InternalPreampAvailable ? ScpiStrings.SensPowRfGainBand : string.Empty));

            _sharingTable.Add("Preselector Adjust", new SharingInfo(IoUtils.PreselScpiAvailable ? ScpiStrings.SensPowRfPadj : string.Empty));

            _sharingTable.Add("FrontEnd Gain", new SharingInfo(ScpiStrings.ServPowFeGain));
            _sharingTable.Add("FrontEnd Gain Mode", new SharingInfo(ScpiStrings.ServPowFeGainMode));
			_sharingTable.Add("RangeInDbm", new SharingInfo(ScpiStrings.SensPowRfRange));
			_sharingTable.Add("Mixer Level Offset", new SharingInfo(IoUtils.RFInputPowerRangingAvailable ? ScpiStrings.SensPowRfRangeMixOffset : ""));

			//Gate Param
			GateParamFactory.AddStateSharing(_sharingTable, true);

			// BBIQ
			_sharingTable.Add("BBIQ Range Auto", new SharingInfo(ScpiStrings.SensVoltIqRangAuto));
			_sharingTable.Add("BBIQ Range QSameAsI", new SharingInfo(ScpiStrings.SensVoltIqMirr));
			_sharingTable.Add("BBIQ I Range", new SharingInfo(ScpiStrings.SensVoltIqIRangLev));
			_sharingTable.Add("BBIQ Q Range", new SharingInfo(ScpiStrings.SensVoltIqQRangLev));

			// BBIQ Trigger substates
			// Mag Trigger
			_sharingTable.Add("BBIQ Mag Trigger Level", new SharingInfo(ScpiStrings.TrigSeqIqmLev));
			_sharingTable.Add("BBIQ Mag Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqIqmSlop));
			_sharingTable.Add("BBIQ Mag Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqIqmDel));
			_sharingTable.Add("BBIQ Mag Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqIqmDelStat));
			// I Trigger
			_sharingTable.Add("BBIQ I Trigger Level", new SharingInfo(ScpiStrings.TrigSeqIdemLev));
			_sharingTable.Add("BBIQ I Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqIdemSlop));
			_sharingTable.Add("BBIQ I Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqIdemDel));
			_sharingTable.Add("BBIQ I Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqIdemDelStat));
			// Q Trigger
			_sharingTable.Add("BBIQ Q Trigger Level", new SharingInfo(ScpiStrings.TrigSeqQdemLev));
			_sharingTable.Add("BBIQ Q Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqQdemSlop));
			_sharingTable.Add("BBIQ Q Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqQdemDel));
			_sharingTable.Add("BBIQ Q Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqQdemDelStat));
			// I Input Trigger
			_sharingTable.Add("BBIQ I Input Trigger Level", new SharingInfo(ScpiStrings.TrigSeqIinpLev));
			_sharingTable.Add("BBIQ I Input Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqIinpSlop));
			_sharingTable.Add("BBIQ I Input Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqIinpDel));
			_sharingTable.Add("BBIQ I Input Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqIinpDelStat));
			// Q Input Trigger
			_sharingTable.Add("BBIQ Q Input Trigger Level", new SharingInfo(ScpiStrings.TrigSeqQinpLev));
			_sharingTable.Add("BBIQ Q Input Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqQinpSlop));
			_sharingTable.Add("BBIQ Q Input Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqQinpDel));
			_sharingTable.Add("BBIQ Q Input Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqQinpDelStat));
			// Aux Mag Trigger
			_sharingTable.Add("BBIQ Aux Mag Trigger Level", new SharingInfo(ScpiStrings.TrigSeqAiqmLev));
			_sharingTable.Add("BBIQ Aux Mag Trigger Slope", new SharingInfo(ScpiStrings.TrigSeqAiqmSlop));
			_sharingTable.Add("BBIQ Aux Mag Trigger Delay", new SharingInfo(ScpiStrings.TrigSeqAiqmDel));
			_sharingTable.Add("BBIQ Aux Mag Trigger Delay State", new SharingInfo(ScpiStrings.TrigSeqAiqmDelStat));
			_sharingTable.Add("BBIQ Aux Mag Trigger CF", new SharingInfo(ScpiStrings.TrigSeqAiqmCent));
			_sharingTable.Add("BBIQ Aux Mag Trigger BW", new SharingInfo(ScpiStrings.TrigSeqAiqmBand));

			// Microwave Path Control
			_sharingTable.Add("Microwave Path Control", new SharingInfo(IoUtils.PreselScpiAvailable ? "[:SENSe]:POWer[:RF]:MW:PATH" : string.Empty));
			_sharingTable.Add("Microwave Preselector Bypass BWC", new SharingInfo(IoUtils.PreselScpiAvailable ? "[:SENSe]:POWer[:RF]:MW:PRESelector[:STATe]" : string.Empty));

            // This entry is shared with a null command because its command is defined elsewhere.
            _sharingTable.Add(SAMParameterNameString.SelectedRowNum, new SharingInfo((string)null)); // The command to set this is defined in SAM

            // Every sharing entry must be added before Configure is called.
            StateSharing.Configure(this, _sharingTable);
		}

		/// <summary>
		/// Initialize parameters that have been added using AddDynamicUIParam
		/// For example, you can have an active range of values and a default value
		/// greater than the max value (or less than the minimum)
		/// </summary>
		private void InitializeSharedParameters()
		{

			Hashtable localPlatformDb = DataDictionary.SafeGet<Hashtable>("PlatformDatabase");
			IBooleanParameter physElectAtten = DataDictionary.SafeGet<IBooleanParameter>("Electrical Atten State");
			// Re-entrant calls are allowed because this parameter and "Pre-Adjust Atten" are
			// shared with other modes and may be set again while a change is still in progress.
			physElectAtten.AllowReentrantCalls = true;
			physElectAtten.DefaultValue = true;
			physElectAtten.Value = true;	// Set to Auto on start of VSA
			DataDictionary.SafeGet<IEnumParameter>("Pre-Adjust Atten").AllowReentrantCalls = true;

			IFrequencyParameter freq = DataDictionary.SafeGet<IFrequencyParameter>("Center Frequency");
			freq.StepProvider = new CellCommCenterFrequencyStepProvider(DataDictionary); //Add Modified Center Frequency Step for US sequence
			freq.RpgProvider = new CellCommCenterFrequencyRpgProvider(DataDictionary, RPG_CENTER_FREQ_STEP);
			freq.Accuracy = AccuracyFactory.Complex(11);
			freq.FormatString = "{0:A11}Hz"; //need this format to fix digit limit issue in C11

			// Determine the acceptable range for CF.
			FreqAdjUtilities.OffsetMaxValueFromDbMax(freq, localPlatformDb, 5 /*rbWidthOffset*/);
			FreqAdjUtilities.OffsetMinValueFromDbMin(freq, localPlatformDb, 5 /*rbWidthOffset*/);

			// Set a reasonable value according to the connection.
			double defaultFreq = FreqAdjUtilities.SnapToValidRFCenterFreq(1e9, localPlatformDb);
			FreqAdjUtilities.InitializeDefaultAndValue(freq, defaultFreq, SignalInput.RfInput);



			IFrequencyParameter centerFrequencyStep = DataDictionary.SafeGet<IFrequencyParameter>("Center Frequency Step");
			// The step may be negative, and its magnitude is limited to the maximum center
			// frequency.
			centerFrequencyStep.MinValue = -freq.MaxValue;
			centerFrequencyStep.MaxValue = freq.MaxValue;
			// The default step equals the default channel-power integration bandwidth, 5 MHz.
			centerFrequencyStep.Value = centerFrequencyStep.DefaultValue = DefaultValueCHPIntegBw;
			centerFrequencyStep.FormatString = "{0:A11}Hz"; //need this format to fix digit limit issue in C11
			centerFrequencyStep.Accuracy = AccuracyFactory.Complex(11);
			centerFrequencyStep.StepProvider = new CFStepStepProvider(DataDictionary);
			centerFrequencyStep.RpgProvider = new CellCommCFStepRpgProvider(centerFrequencyStep);
			
			IRelativeAmplitudeParameter mechAttnStep = DataDictionary.SafeGet<IRelativeAmplitudeParameter>("Mechanical Atten Step Size");
			IRelativeAmplitudeParameter mechAttn = DataDictionary.SafeGet<IRelativeAmplitudeParameter>("Mechanical Atten");
			// The step, knob and entry quantization of the mechanical attenuator all follow the
			// current "Mechanical Atten Step Size".
			mechAttn.StepProvider = new MechAttenStepProvider(mechAttnStep);
			mechAttn.RpgProvider = new MechAttenRpgProvider(mechAttnStep);
			mechAttn.EntryQuantizer = new MechAttenQuantizationProvider(mechAttnStep);

		}

			/// <summary>
			/// Creates and initializes parameters for the various power measurements
			/// </summary>
			private void InitializePowerMeasurementParameters()
			{
				// This is the highest valid carrier index, used as the upper bound of the CCARrier
				// suffix range. For example, with 16 carriers the range is "<0,15>".
				string lastCcIndex = (ApplicationFramework.MaxComponentCarriers - 1).ToString();
				NR5GChannelInfoParameterFactory fac = null;
			NR5GChannelInfoParameterAgrs args = CreateChannelParameterArgs();
				NR5GSAMManager SAMManager = new NR5GSAMManager(DataDictionary);

				IEnumParameterArray ccBWArray = DataDictionary.SafeGet<IEnumParameterArray>("MccMeasCcBWArray"); // Get as an EnumParameterArray

				for (int i = 0; i < ApplicationFramework.MaxComponentCarriers; i++)
				{
					// Each carrier gets its own child dictionary, named from
					// NR5GPowerMeasParamSet[i], with the application dictionary as its parent. Its
					// name is also the key used to add it to the parent.
					DataDictionary ccSubDict = new Keysight.SA.Data.DataDictionary(NR5GNameStrings.NR5GPowerMeasParamSet[i]) { Parent = DataDictionary };

				fac = new NR5GChannelInfoParameterFactory("[:SENSe]:CCARrier<0," + lastCcIndex + ">", args);
                    //Subfactory
                    DataCollector.Collect(fac, ccSubDict, false, ScpiExtender);

                    // The demodulation bandwidth element of the shared per-carrier array is added
                    // to each sub-dictionary under "DemodBW", so both names refer to the same
                    // element.
                    IParameter demodBW = ccBWArray[i];
                    ccSubDict.Add("DemodBW", demodBW);

					DataDictionary.Add(ccSubDict.Name, ccSubDict);
				}

				// The SCPI commands for the integration bandwidths are bound only to carrier 0's
				// parameters.
				DataDictionary ccDict = DataDictionary.SafeGet<IDataDictionary>(NR5GNameStrings.NR5GPowerMeasParamSet[0]) as DataDictionary;

				IFrequencyParameter CHPIntegBw = ccDict.SafeGet<IFrequencyParameter>("CHP Integration BW");
				IFrequencyParameterArray SemIntegBW = ccDict.SafeGet<IFrequencyParameterArray>("SEM Integration BW");

			ScpiExtender.SetArrayScpiCommand(SemIntegBW, "[:SENSe]:SEMask:BANDwidth<2>:INTegration", false);
			ScpiExtender.SetArrayScpiAlias(SemIntegBW, "[:SENSe]:SEMask:BWIDth<2>:INTegration", true, true);

				ScpiExtender.SetScpiCommand(CHPIntegBw, "[:SENSe]:CHPower:BANDwidth:INTegration");
			ScpiExtender.SetScpiAlias(CHPIntegBw, "[:SENSe]:CHPower:BWIDth:INTegration", true, true);
		}

		/// <summary>
		/// None related with CF remaining inside here, all move to advanced settings to support extended CC feture
		/// </summary>
		/// <returns></returns>
		NR5GChannelInfoParameterAgrs CreateChannelParameterArgs()
		{
			NR5GChannelInfoParameterAgrs nr5gChannelPara = new NR5GChannelInfoParameterAgrs()
			{
				AcpNoiseBw = new NR5GChannelInfoParameterArrayArg()
				{
					DefaultBs = DefaultValueACPNoiseBwBs,
					DefaultMs = DefaultValueACPNoiseBwMs,
					Max = MaxValueACPNoiseBw,
					Min = MinValueACPNoiseBw
				},
				SemIntegBw = new NR5GChannelInfoParameterArrayArg()
				{
					DefaultBs = DefaultValueSEMIntegBwBs,
					DefaultMs = DefaultValueSEMIntegBwMs,
					Max = MaxValueSEMIntegBw,
					Min = MinValueSEMIntegBw
				},
				ChpIntegBw = new NR5GChannelInfoParameterArg()
				{
					Default = DefaultValueCHPIntegBw,
					Max = MaxValueCHPIntegBw,
					Min = MinValueCHPIntegBw
				}					
			};
			return nr5gChannelPara;
		}
		#endregion  Measurement SCPI Command Sets

		#region Serialization and Restore
		/// <summary>
		/// Initialize serializers for items that can not be serialized automatically.
		/// </summary>
		private void InitializeSerializers()
		{
		}

		[STAThread]
		static void Main()
		{
			MessageBox.Show("NR5G Measurement Application must be launched from xSA.exe");
		}
		#endregion Serialization and Restore

		#region IApplication Members (Tests)
		protected override void DoStart()
		{
			(DataDictionary.SafeGet<IRelativeAmplitudeParameter>("ExtGainPreampDb") as IScpiFactoryObject).Enabled = false;
			(DataDictionary.SafeGet<IRelativeAmplitudeParameter>("ExtGainMsDb") as IScpiFactoryObject).Enabled = true;
			(DataDictionary.SafeGet<IRelativeAmplitudeParameter>("ExtGainBtsDb") as IScpiFactoryObject).Enabled = true;
			(DataDictionary.SafeGet<IRelativeAmplitudeParameter>("ExtGainMsLossDb") as IScpiFactoryObject).Enabled = true;
			(DataDictionary.SafeGet<IRelativeAmplitudeParameter>("ExtGainBtsLossDb") as IScpiFactoryObject).Enabled = true;
			// This is called directly because ValueChanged does not fire when the stored radio
			// device already matches, and the external-gain selection must still match it on
			// start.
			DeviceSelection_ValueChanged(null, EventArgs.Empty);

			// Enable correction using default values
			base.SetAmplitudeCorrectionStates(true);
			base.DoStart();
		}

		protected override void DoStop()
		{
			// Disable amplitude correction states before going back to SA mode
			base.SetAmplitudeCorrectionStates(false);
			base.DoStop();
		}
		#endregion IApplication Tests
		#region SCPI Commands

		protected override void AddScpi(ScpiTree theTree)
		{
			m_calcClimitsFail.AddScpi(theTree);
			m_calcDataCompPeak.AddScpi(theTree);

			base.AddScpi(theTree);
			AddCCSublockScpi();
			AddRecallScpi(":MMEMory:LOAD", "MASK", DoLoadPresetMask);
			AddRecallScpi(":MMEMory:LOAD", "CCSetup", LoadCCSetupParams);
			AddRecallScpi(":MMEMory:LOAD", "BWCC", LoadCCSetupParamsBwcc);

			// So INIT:PAU and INIT:RES remain unchanged
			base.AddInitPauResCommands(theTree);
		}
		#endregion

		void OnMeasurementSwitched(object sender, EventArgs e)
		{
			// Each measurement switch resets the fail result to true. The data source is enabled
			// only for IQ-capture measurements; otherwise it is reset to None and disabled.
			m_calcClimitsFailResult.Value = true;
			if (CurrentMeasurement as IIQCaptureMeasurement != null)
			{
				m_dataSource.Enabled = true;
			}
			else
			{
				m_dataSource.Value = DataSourceSoapp.None;
				m_dataSource.Enabled = false;
			}
		}

		/// <summary>
		/// Initialize Application's parameter dependency info.
		/// </summary>
		void InitializeAppParamDepInfo()
		{
			DependencyResolver.Add(new Measurements.VSA.PureSuperiorDepInfo(DataDictionary, "AmpcorTableEditorState"));
			DependencyResolver.Add(new Measurements.CorrectionStateDepInfo(DataDictionary));

			DependencyResolver.Add(new Measurements.VSA.PureSuperiorDepInfo(DataDictionary, "MPAdapterAmpcorTableEditorState"));
			DependencyResolver.Add(new Measurements.MPAdapterCorrectionStateDepInfo(DataDictionary));

			DependencyResolver.Add(new Measurements.NR5GCommon.NumberOfComponentCarriersDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.SelectedComponentCarrierDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.ComponentCarrierFreqOffsetDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.DemodBWDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.CarrierRefFrequencyDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.AppCenterFrequencyDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.CenterFrequencyAutoDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.CenterFrequencyOffsetDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.SubBlockDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.NR5GRFBWDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.TddConfigRelativeToComponentCarrierDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.MultiCarrierArrayDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.RadioDeviceDepInfo(DataDictionary));
			DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, "AllocationBreakPoint", false));
			DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, "CarrierAllocation", false));
			DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, "DemodLinkType", false));
			DependencyResolver.Add(new Measurements.NR5GCommon.PresetToStandardDepInfo(DataDictionary));
			DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, "PresetToUlDlConfig", false));
			DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, "PresetToDwGPUpLenConfig", false));
			DependencyResolver.Add(new Measurements.NR5GCommon.TddLteAdvUlDlAllocationDepInfo(DataDictionary));
			DependencyResolver.Add(new Measurements.NR5GCommon.TddLteAdvDwGPUpConfigDepInfo(DataDictionary));
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handlers attached in Initialize are detached here so the shared parameters
				// do not keep this instance alive.
				MeasurementSwappedEvent -= this.OnMeasurementSwitched;
				if (m_radioDevice != null)
				{
					m_radioDevice.ValueChanged -= new EventHandler(DeviceSelection_ValueChanged);
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Recall 

		private void AddRecallScpi(string parent_mnemonic, string mnemonic, Action<string> action)
		{
			// Recall commands are registered only when disk access is licensed; otherwise the node
			// does not exist at all.
			if (LicenseUtil.IsDiskAccessAllowed)
			{
				ScpiNode parentNode = _scpiTree.FindNode(parent_mnemonic);
				var pathStrEle = new StringDataElement(String.Empty);
				CommandUIAction cmdAction = new CommandUIAction(action, null, pathStrEle);
				var param = new StringParameter(pathStrEle) { IsOptional = false };
				ScpiCommand cmd = new ScpiCommand(new ScpiParameter[] { param }, cmdAction);
				parentNode.AddChild(new ScpiNode(mnemonic, cmd, null));
			}
		}

		private void AddRecallScpi(string parent_mnemonic, string mnemonic, Action<NR5GExtendedCarrier, string> action)
		{
			if (LicenseUtil.IsDiskAccessAllowed)
			{
				ScpiNode parentNode = _scpiTree.FindNode(parent_mnemonic);
				var pathStrEle = new StringDataElement(String.Empty);
				EnumDataElement ccSetupParamsIndexEle = new EnumDataElement(NR5GExtendedCarrier.None);
				// Pass ccSetupParamsIndex as 1st argument to SCPI command
				CommandUIAction cmdAction = new CommandUIAction(action, null, ccSetupParamsIndexEle, pathStrEle);
				var pathParam = new StringParameter(pathStrEle);
				var ccSetupParamsIndexParam = new EnumParameter(ccSetupParamsIndexEle);
				ScpiCommand cmd = new ScpiCommand(new ScpiParameter[] { ccSetupParamsIndexParam, pathParam }, cmdAction);
				parentNode.AddChild(new ScpiNode(mnemonic, cmd, null));
			}
		}

		private void DoLoadPresetMask(string fileName)
		{
			ISaveRecallService recallSvc = InstrumentServiceProvider.GetService<ISaveRecallService>();
			if (recallSvc != null)
			{
				// The file name is resolved relative to the "masks" folder under this mode's data
				// directory.
				string maskDir = Path.Combine(SaveRecallHelper.GetDataDefaultDirectory(ScpiName), "masks");
				fileName = Path.Combine(maskDir, fileName);
				recallSvc.DoRecallPresetMaskFile(fileName);
			}
		}

		private void LoadCCSetupParams(NR5GExtendedCarrier ccSetupParamsIndex, string fileName)
		{
			base.Stop();

			ISaveRecallService recallSvc = InstrumentServiceProvider.GetService<ISaveRecallService>();

			// The measurement is restarted only if this mode is still the selected one, because
			// the stop above applies in every case.
			if (IsSelected) base.Start();
		}

		private void LoadCCSetupParamsBwcc(string fileName)
		{
			LoadCCSetupParams(NR5GExtendedCarrier.Bwcc, fileName);
		}

		public override void RecallStateCore(IDataDictionary dictionary, Hashtable data)
		{
			// Support legacy state files
			bool isLegacyConfig = false;
			// A file saved under the legacy application name takes this branch first. Only a
			// legacy file that carries "DemodBW" is restored here in full and returns without the
			// normal restore; otherwise the legacy keys are applied individually and the normal
			// restore below follows.
			if (data.Contains(LegacyApplicationName))
			{
				Hashtable hash = data[LegacyApplicationName] as Hashtable;

				if (hash.Contains("DemodLinkType"))
				{
					DataDictionary.SafeGet<IEnumParameter>("DemodLinkType").Value = (LteLinkType)hash["DemodLinkType"];
				}
				if (hash.Contains("DemodBW"))
				{
					isLegacyConfig = true;
					// Legacy files describe a single carrier, so only carrier 0 of each
					// per-carrier array receives the saved value.
					DataDictionary.SafeGet<IEnumParameterArray>("MccMeasCcBWArray")[0].Value = (LteBWType)hash["DemodBW"];	// Only initialize CC0
				}
				// The legacy mirror-spectrum value uses the VSA enum. Normal maps to Normal and
				// every other value maps to Inverted in the per-carrier enum.
				if (hash.Contains(Measurements.VSA.NameStringMeas.MirrorSpectrum))
					DataDictionary.SafeGet<IEnumParameterArray>("ModeDemodMirrorSpectrumArray")[0].Value = ((Measurements.VSA.SpectrumOrderType)hash[Measurements.VSA.NameStringMeas.MirrorSpectrum] == Measurements.VSA.SpectrumOrderType.Normal) ? Measurements.LteAdvEvmCommon.SpectrumOrderType.Normal : Measurements.LteAdvEvmCommon.SpectrumOrderType.Inverted;	// Only initialize CC0
				if (hash.Contains("DemodUlDlAllocation"))
					DataDictionary.SafeGet<IEnumParameterArray>("ModeUlDlAlloc")[0].Value = (LteUlDlAllocationType)hash["DemodUlDlAllocation"];	// Only initialize CC0
				if (hash.Contains("DemodDwGPUpLengthConfig"))
					DataDictionary.SafeGet<IEnumParameterArray>("ModeDwGPUpLenConfig")[0].Value = (LteDwGPUpConfigType)hash["DemodDwGPUpLengthConfig"];	// Only initialize CC0

				if (isLegacyConfig)
				{
					foreach (KeyValuePair<string, IMeasurement> kvp in _measurementContainer)
					{
						IMeasurement current = kvp.Value;
						if (hash.ContainsKey(current.Name))
						{
							current.RecallingState(hash[current.Name] as Hashtable);
						}
					}
					(DataDictionary as ISaveRecallable).SetDataCollection(hash);
					// Returning here skips base.RecallStateCore, so the legacy table is the only
					// source of restored state.
					return;
				}
			}
			{
				// A file that has neither the legacy name nor this application's table is ignored,
				// and nothing is restored.
				Hashtable hashTable = data[ApplicationName] as Hashtable;
				if (hashTable != null)
				{
					// This defaults to one carrier when the file does not record
					// NumComponentCarriers; in that case nothing is trimmed.
					int savedNumCc = 1;
					if (hashTable.Contains("NumComponentCarriers"))
					{
						savedNumCc = (int)hashTable["NumComponentCarriers"];
						// When fewer carriers were saved than the maximum, the per-carrier entries
						// above that count are removed from the saved measurement tables before
						// the base restore. For example, with 3 saved carriers and a maximum of
						// 16, entries 3 through 15 are dropped, so those carriers keep their
						// current settings rather than stale saved ones.
						if (savedNumCc < ApplicationFramework.MaxComponentCarriers)
						{
							foreach (KeyValuePair<string, IMeasurement> kvp in _measurementContainer)
							{
								IMeasurement current = kvp.Value;

								if (current.Name == "Modulation Analysis" || current.Name == "CEVM")
								{
									// Only the "Modulation Analysis" and "CEVM" tables are
									// trimmed. If either name is present in the container but
									// missing from the saved data, hash is null and the Remove
									// call throws.
									Hashtable hash = hashTable[current.Name] as Hashtable;
									for (int i = savedNumCc; i < ApplicationFramework.MaxComponentCarriers; i++)
									{
										hash.Remove(NR5GNameStrings.NR5GPowerMeasParamSet[i]);
									}
								}
							}
						}
					}
					base.RecallStateCore(dictionary, data);
				}
			}
		}

		#endregion

		#region Subblock SCPI Command Sets
		void AddCCSublockScpi()
		{
			ScpiNode node = _scpiTree.FindNode("[:SENSe]:CCARrier");
			ScpiNode subBlockNode = new ScpiNode("SBLock", null, null);
			node.AddChild(subBlockNode);

			//*,0 and 1 restricted, 2 to 15 is valid, default is 2
			NumericSuffixDataElement subBlockIndex = new NumericSuffixDataElement(2);
			// The suffix element starts at 2, so a query without an explicit suffix reads
			// sub-block 2.
			subBlockNode.NumericSuffix = subBlockIndex;
			
			Accuracy accu = AccuracyFactory.Fixed(10);

			double defaultBW = DataDictionary.SafeGet<IFrequencyParameterArray>("SubBlockBandWidth")[0].DefaultValue;
			FrequencyDataElement BWele = new FrequencyDataElement(defaultBW, accu, -1e10, 1e10);
			// The SCPI suffix is one-based while the array is zero-based, so suffix n reads
			// element n-1; with the default suffix 2 the query returns element 1.
			UIAction getSBBW = new QueryUIAction(new Func<int, double>((int index) => DataDictionary.SafeGet<IFrequencyParameterArray>("SubBlockBandWidth")[index - 1].Value), BWele, subBlockIndex);
			var param1 = new ScpiNumericParameter<double>(BWele);
			ScpiQuery queryBW = new ScpiQuery(null, getSBBW, param1);
			var BWNode = new ScpiNode("BWIDth", null, queryBW);

			subBlockNode.AddChild(BWNode);


			double defaultCF = DataDictionary.SafeGet<IFrequencyParameterArray>("SubBlockCenterFreq")[0].DefaultValue;
			FrequencyDataElement CFele = new FrequencyDataElement(defaultCF, accu, -1e10, 1e10);
			UIAction getSBCF = new QueryUIAction(new Func<int, double>((int index) => DataDictionary.SafeGet<IFrequencyParameterArray>("SubBlockCenterFreq")[index - 1].Value), CFele, subBlockIndex);
			var param2 = new ScpiNumericParameter<double>(CFele);
			ScpiQuery queryCF = new ScpiQuery(null, getSBCF, param2);
			var CFNode = new ScpiNode("CENTer", null, queryCF);

			subBlockNode.AddChild(CFNode);

			double defaultSBGap = DataDictionary.SafeGet<IFrequencyParameter>("SubBlockGap").DefaultValue;
			FrequencyDataElement SBGapEle = new FrequencyDataElement(defaultSBGap, accu, -1e10, 1e10);
			// The gap is a single value, so the suffix index is ignored and every SBLock suffix
			// returns the same gap.
			UIAction getSBGap = new QueryUIAction(new Func<int, double>((int index) => DataDictionary.SafeGet<IFrequencyParameter>("SubBlockGap").Value), SBGapEle, subBlockIndex);
			var param3 = new ScpiNumericParameter<double>(SBGapEle);
			ScpiQuery querySBGap = new ScpiQuery(null, getSBGap, param3);
			var SBGapNode = new ScpiNode("GAP", null, querySBGap);

			subBlockNode.AddChild(SBGapNode);
		}
		#endregion

		#region UL DL Configuration SCPI Command Sets
		/// <summary>
		/// Set DwGPUpLenConfig Enum Members Enable State for TD-LTE-Advance.
		/// Only members with a value below 9 are enabled.
		/// </summary>
		/// <param name="dwGPUpLenConfig"></param>
		private void SetDwGPUpLenConfigState(IEnumParameter dwGPUpLenConfig)
		{
			EnumMemberInfo emInfo = null;
			foreach (DictionaryEntry de in dwGPUpLenConfig.Members)
			{
				emInfo = (EnumMemberInfo)de.Value;
				// Only members whose numeric value is below 9 are enabled, and that becomes their
				// default enable state as well.
				emInfo.Enabled = Convert.ToInt32(emInfo.EnumValue) < 9;
				emInfo.DefaultEnableState = emInfo.Enabled;
			}
		}
		#endregion
	}
}
