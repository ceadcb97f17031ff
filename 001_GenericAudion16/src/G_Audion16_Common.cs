/*
 * Defines the abstract COM-visible base of the Audion16 device classes: nested classes of const
 * string keys, one class for each group of device parameters, plus this level's step in the
 * disposal chain. The key values are compile-time constants, so C# copies them into any assembly
 * that uses them, and a changed value only takes effect there after that assembly is rebuilt. Some
 * key strings repeat across groups, such as the seven identity keys shared by MdaParameters and
 * DetectParameters. Dispose releases this level's resources first and then passes the same
 * disposing flag on to G_Common.Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using GenericCommon;

namespace GenericAudion16 {
	/// <summary>
	/// The Guid and ProgId identify this type to COM, and AutoDual gives it a class interface for
	/// both early and late binding; changing the Guid gives COM clients a different class identity.
	/// </summary>
	[Guid("d3df2bcd-39cc-4427-8c41-dafc22da08a4"), ProgId("GenericAudion16.G_Audion16_Common.50")]
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class G_Audion16_Common : G_Common {
		/// Status parameters are a pre-defined set of "read-only" parameters that must be read from the
		/// device, no caching available.
		///
		/// The whole point of using string constants is so that syntax checking is performed when the
		/// code is *compiled* rather than at run-time.  Be sure to add appropriate ParameterDefinition
		/// lines in your profiles.
		///
		public class StatusParameters {
			/// <summary>
			/// VC_Pos and Modeler_VC_Pos are distinct keys, so a read must use the exact string of
			/// the one it wants.
			/// </summary>
			public const string VcPos = "VC_Pos";
			public const string ModelerVCPos = "Modeler_VC_Pos";
			public const string ModelerProgram = "Modeler_Program";
			public const string isMuted = "is_Muted";
			public const string ChecksumOkay = "Checksum_Okay";
            public const string InterfaceType = "Interface_Type";
            public const string InterfaceSide = "Interface_Side";
        }

		/// These are the Configuration Parameters that can be read, stored or committed
		/// to the hardware device.
		///
		public class ConfigurationParameters {
			/// <summary>
			/// Key values put underscores between words while the field names drop them, so
			/// Switch_Mode is reached as SwitchMode; the other groups follow the same rule, except
			/// for a few keys such as LayoutVersion and ModelID.
			/// </summary>
			public const string SwitchMode = "Switch_Mode";
			public const string VCMode = "VC_Mode";
			public const string VCEnable = "VC_Enable";
			public const string AutoSave = "Auto_Save";
			public const string VCPromptMode = "VC_Prompt_Mode";
			public const string ProgramPromptMode = "Program_Prompt_Mode";
			public const string WarningPromptMode = "Warning_Prompt_Mode";
			public const string PowerOnVC = "Power_On_VC";
			public const string PowerOnProgram = "Power_On_Program";
			public const string VCNumSteps = "VC_Num_Steps";
			public const string VCStepSize = "VC_Step_Size";
			public const string VCAnalogRange = "VC_Analog_Range";
			public const string NumPrograms = "Num_Programs";
			public const string PromptLevel = "Prompt_Level";
			public const string ToneFrequency = "Tone_Frequency";
			public const string DirSpacing = "Dir_Spacing";
			/// <summary>
			/// Dir_Mic_Cal and Dir_Mic_Cal_Input are separate keys and the second string extends
			/// the first, so any prefix match on the shorter key would also hit the longer one.
			/// </summary>
			public const string DirMicCal = "Dir_Mic_Cal";
			public const string DirMicCalInput = "Dir_Mic_Cal_Input";
			public const string ADirSensitivity = "ADir_Sensitivity";
			public const string AutoTelecoil = "Auto_Telecoil";
			public const string AcoustapMode = "Acoustap_Mode";
			public const string AcoustapSensitivity = "Acoustap_Sensitivity";
			public const string PowerOnLevel = "Power_On_Level";
			public const string PowerOnDelay = "Power_On_Delay";
			public const string NoiseLevel = "Noise_Level";
			public const string HighPowerMode = "High_Power_Mode";
			/// <summary>
			/// Unlike the other keys here, this value has no capitals or underscores, so the
			/// profile must define a parameter named exactly test.
			/// </summary>
			public const string test = "test";
		}

		/// These are the Program Parameters that can be read, stored or committed
		/// to the hardware device.
		///
		public class ProgramParameters {
			/// <summary>
			/// Eleven single keys come first, then five banks of sixteen numbered keys each
			/// (BEQ_Gain, Comp_Ratio, Comp_Time_Consts, Comp_Threshold and MPO_Threshold), then two
			/// unnumbered MPO keys, which makes 93 keys in all. The banks count from 1, unlike the
			/// MDA_n slots, which start at MDA_0.
			/// </summary>
			public const string MatrixGain = "Matrix_Gain";
			public const string InputMux = "Input_Mux";
			public const string PreampGain1 = "Preamp_Gain_1";
			public const string PreampGain2 = "Preamp_Gain_2";
			public const string PreampGainDigital1 = "Preamp_Gain_Digital_1";
			public const string PreampGainDigital2 = "Preamp_Gain_Digital_2";
			public const string FeedbackCanceller = "Feedback_Canceller";
			public const string NoiseReduction = "Noise_Reduction";
			public const string LowLevelExpansion = "Low_Level_Expansion";
			public const string InputFilterLowCut = "Input_Filter_Low_Cut";
			public const string WindSuppression = "Wind_Suppression";
			/// <summary>
			/// A bank key is its prefix followed by the index, so BEQ_Gain_5 is index 5. Code that
			/// builds a key from an index must keep it in the range 1 to 16, because BEQ_Gain_0 and
			/// BEQ_Gain_17 are not declared here.
			/// </summary>
			public const string BEQGain1 = "BEQ_Gain_1";
			public const string BEQGain2 = "BEQ_Gain_2";
			public const string BEQGain3 = "BEQ_Gain_3";
			public const string BEQGain4 = "BEQ_Gain_4";
			public const string BEQGain5 = "BEQ_Gain_5";
			public const string BEQGain6 = "BEQ_Gain_6";
			public const string BEQGain7 = "BEQ_Gain_7";
			public const string BEQGain8 = "BEQ_Gain_8";
			public const string BEQGain9 = "BEQ_Gain_9";
			public const string BEQGain10 = "BEQ_Gain_10";
			public const string BEQGain11 = "BEQ_Gain_11";
			public const string BEQGain12 = "BEQ_Gain_12";
			public const string BEQGain13 = "BEQ_Gain_13";
			public const string BEQGain14 = "BEQ_Gain_14";
			public const string BEQGain15 = "BEQ_Gain_15";
			public const string BEQGain16 = "BEQ_Gain_16";
			public const string CompRatio1 = "Comp_Ratio_1";
			public const string CompRatio2 = "Comp_Ratio_2";
			public const string CompRatio3 = "Comp_Ratio_3";
			public const string CompRatio4 = "Comp_Ratio_4";
			public const string CompRatio5 = "Comp_Ratio_5";
			public const string CompRatio6 = "Comp_Ratio_6";
			public const string CompRatio7 = "Comp_Ratio_7";
			public const string CompRatio8 = "Comp_Ratio_8";
			public const string CompRatio9 = "Comp_Ratio_9";
			public const string CompRatio10 = "Comp_Ratio_10";
			public const string CompRatio11 = "Comp_Ratio_11";
			public const string CompRatio12 = "Comp_Ratio_12";
			public const string CompRatio13 = "Comp_Ratio_13";
			public const string CompRatio14 = "Comp_Ratio_14";
			public const string CompRatio15 = "Comp_Ratio_15";
			public const string CompRatio16 = "Comp_Ratio_16";
			public const string CompTimeConsts1 = "Comp_Time_Consts_1";
			public const string CompTimeConsts2 = "Comp_Time_Consts_2";
			public const string CompTimeConsts3 = "Comp_Time_Consts_3";
			public const string CompTimeConsts4 = "Comp_Time_Consts_4";
			public const string CompTimeConsts5 = "Comp_Time_Consts_5";
			public const string CompTimeConsts6 = "Comp_Time_Consts_6";
			public const string CompTimeConsts7 = "Comp_Time_Consts_7";
			public const string CompTimeConsts8 = "Comp_Time_Consts_8";
			public const string CompTimeConsts9 = "Comp_Time_Consts_9";
			public const string CompTimeConsts10 = "Comp_Time_Consts_10";
			public const string CompTimeConsts11 = "Comp_Time_Consts_11";
			public const string CompTimeConsts12 = "Comp_Time_Consts_12";
			public const string CompTimeConsts13 = "Comp_Time_Consts_13";
			public const string CompTimeConsts14 = "Comp_Time_Consts_14";
			public const string CompTimeConsts15 = "Comp_Time_Consts_15";
			public const string CompTimeConsts16 = "Comp_Time_Consts_16";
			public const string CompThreshold1 = "Comp_Threshold_1";
			public const string CompThreshold2 = "Comp_Threshold_2";
			public const string CompThreshold3 = "Comp_Threshold_3";
			public const string CompThreshold4 = "Comp_Threshold_4";
			public const string CompThreshold5 = "Comp_Threshold_5";
			public const string CompThreshold6 = "Comp_Threshold_6";
			public const string CompThreshold7 = "Comp_Threshold_7";
			public const string CompThreshold8 = "Comp_Threshold_8";
			public const string CompThreshold9 = "Comp_Threshold_9";
			public const string CompThreshold10 = "Comp_Threshold_10";
			public const string CompThreshold11 = "Comp_Threshold_11";
			public const string CompThreshold12 = "Comp_Threshold_12";
			public const string CompThreshold13 = "Comp_Threshold_13";
			public const string CompThreshold14 = "Comp_Threshold_14";
			public const string CompThreshold15 = "Comp_Threshold_15";
			public const string CompThreshold16 = "Comp_Threshold_16";
			/// <summary>
			/// MPO_Attack and MPO_Release come after this bank as single keys; they are not part of
			/// the sixteen-entry numbering.
			/// </summary>
			public const string MPOThreshold1 = "MPO_Threshold_1";
			public const string MPOThreshold2 = "MPO_Threshold_2";
			public const string MPOThreshold3 = "MPO_Threshold_3";
			public const string MPOThreshold4 = "MPO_Threshold_4";
			public const string MPOThreshold5 = "MPO_Threshold_5";
			public const string MPOThreshold6 = "MPO_Threshold_6";
			public const string MPOThreshold7 = "MPO_Threshold_7";
			public const string MPOThreshold8 = "MPO_Threshold_8";
			public const string MPOThreshold9 = "MPO_Threshold_9";
			public const string MPOThreshold10 = "MPO_Threshold_10";
			public const string MPOThreshold11 = "MPO_Threshold_11";
			public const string MPOThreshold12 = "MPO_Threshold_12";
			public const string MPOThreshold13 = "MPO_Threshold_13";
			public const string MPOThreshold14 = "MPO_Threshold_14";
			public const string MPOThreshold15 = "MPO_Threshold_15";
			public const string MPOThreshold16 = "MPO_Threshold_16";
			/// <summary>
			/// The field is named MPOAttckk while its value is MPO_Attack; code must use the field
			/// name as spelled, and the profile must use the value.
			/// </summary>
			public const string MPOAttckk = "MPO_Attack";
			public const string MPORelease = "MPO_Release";
		}

		/// <summary>
		/// The first seven keys repeat those of DetectParameters with the same values, so either
		/// class's constant names the same profile entry. After them come 113 numbered slots, MDA_0
		/// through MDA_112.
		/// </summary>
		public class MdaParameters {
            public const string PlatformID = "Platform_ID";
            public const string AlgVerMajor = "AlgVer_Major";
            public const string AlgVerMinor = "AlgVer_Minor";
            public const string AlgVerBuild = "AlgVer_Build";
            public const string MANFID = "MANF_ID";
            /// <summary>
            /// LayoutVersion and ModelID are the only keys in this group whose values contain no
            /// underscore, so their field names and values match exactly.
            /// </summary>
            public const string LayoutVersion = "LayoutVersion";
            public const string ModelID = "ModelID";
            /// <summary>
            /// Each MDAn names the profile's manufacturer data slot MDA_n.
            /// </summary>
            public const string MDA0 = "MDA_0";
            /// <summary>
            /// Slot numbers run without gaps from 0 to 112, and a slot key is MDA_ followed by the
            /// number in decimal with no padding, so slot 7 is MDA_7.
            /// </summary>
            public const string MDA1 = "MDA_1";
            public const string MDA2 = "MDA_2";
            public const string MDA3 = "MDA_3";
            public const string MDA4 = "MDA_4";
            public const string MDA5 = "MDA_5";
            public const string MDA6 = "MDA_6";
            public const string MDA7 = "MDA_7";
            public const string MDA8 = "MDA_8";
            public const string MDA9 = "MDA_9";
            public const string MDA10 = "MDA_10";
            public const string MDA11 = "MDA_11";
            public const string MDA12 = "MDA_12";
            public const string MDA13 = "MDA_13";
            public const string MDA14 = "MDA_14";
            public const string MDA15 = "MDA_15";
            public const string MDA16 = "MDA_16";
            public const string MDA17 = "MDA_17";
            public const string MDA18 = "MDA_18";
            public const string MDA19 = "MDA_19";
            public const string MDA20 = "MDA_20";
            public const string MDA21 = "MDA_21";
            public const string MDA22 = "MDA_22";
            public const string MDA23 = "MDA_23";
            public const string MDA24 = "MDA_24";
            public const string MDA25 = "MDA_25";
            public const string MDA26 = "MDA_26";
            public const string MDA27 = "MDA_27";
            public const string MDA28 = "MDA_28";
            public const string MDA29 = "MDA_29";
            public const string MDA30 = "MDA_30";
            public const string MDA31 = "MDA_31";
            public const string MDA32 = "MDA_32";
            public const string MDA33 = "MDA_33";
            public const string MDA34 = "MDA_34";
            public const string MDA35 = "MDA_35";
            public const string MDA36 = "MDA_36";
            public const string MDA37 = "MDA_37";
            public const string MDA38 = "MDA_38";
            public const string MDA39 = "MDA_39";
            public const string MDA40 = "MDA_40";
            public const string MDA41 = "MDA_41";
            public const string MDA42 = "MDA_42";
            public const string MDA43 = "MDA_43";
            public const string MDA44 = "MDA_44";
            public const string MDA45 = "MDA_45";
            public const string MDA46 = "MDA_46";
            public const string MDA47 = "MDA_47";
            public const string MDA48 = "MDA_48";
            public const string MDA49 = "MDA_49";
            public const string MDA50 = "MDA_50";
            public const string MDA51 = "MDA_51";
            public const string MDA52 = "MDA_52";
            public const string MDA53 = "MDA_53";
            public const string MDA54 = "MDA_54";
            public const string MDA55 = "MDA_55";
            public const string MDA56 = "MDA_56";
            public const string MDA57 = "MDA_57";
            public const string MDA58 = "MDA_58";
            public const string MDA59 = "MDA_59";
            public const string MDA60 = "MDA_60";
            public const string MDA61 = "MDA_61";
            public const string MDA62 = "MDA_62";
            public const string MDA63 = "MDA_63";
            public const string MDA64 = "MDA_64";
            public const string MDA65 = "MDA_65";
            public const string MDA66 = "MDA_66";
            public const string MDA67 = "MDA_67";
            public const string MDA68 = "MDA_68";
            public const string MDA69 = "MDA_69";
            public const string MDA70 = "MDA_70";
            public const string MDA71 = "MDA_71";
            public const string MDA72 = "MDA_72";
            public const string MDA73 = "MDA_73";
            public const string MDA74 = "MDA_74";
            public const string MDA75 = "MDA_75";
            public const string MDA76 = "MDA_76";
            public const string MDA77 = "MDA_77";
            public const string MDA78 = "MDA_78";
            public const string MDA79 = "MDA_79";
            public const string MDA80 = "MDA_80";
            public const string MDA81 = "MDA_81";
            public const string MDA82 = "MDA_82";
            public const string MDA83 = "MDA_83";
            public const string MDA84 = "MDA_84";
            public const string MDA85 = "MDA_85";
            public const string MDA86 = "MDA_86";
            public const string MDA87 = "MDA_87";
            public const string MDA88 = "MDA_88";
            public const string MDA89 = "MDA_89";
            public const string MDA90 = "MDA_90";
            public const string MDA91 = "MDA_91";
            public const string MDA92 = "MDA_92";
            public const string MDA93 = "MDA_93";
            public const string MDA94 = "MDA_94";
            public const string MDA95 = "MDA_95";
            public const string MDA96 = "MDA_96";
            public const string MDA97 = "MDA_97";
            public const string MDA98 = "MDA_98";
            public const string MDA99 = "MDA_99";
            public const string MDA100 = "MDA_100";
            public const string MDA101 = "MDA_101";
            public const string MDA102 = "MDA_102";
            public const string MDA103 = "MDA_103";
            public const string MDA104 = "MDA_104";
            public const string MDA105 = "MDA_105";
            public const string MDA106 = "MDA_106";
            public const string MDA107 = "MDA_107";
            public const string MDA108 = "MDA_108";
            public const string MDA109 = "MDA_109";
            public const string MDA110 = "MDA_110";
            public const string MDA111 = "MDA_111";
            /// <summary>
            /// This is the last slot, so an index above 112 has no constant in this class.
            /// </summary>
            public const string MDA112 = "MDA_112";
		}

		/// <summary>
		/// Holds the seven identity keys that MdaParameters also declares, ten reserve keys and
		/// four further single keys; the MDA_n slots are not part of this class.
		/// </summary>
		public class DetectParameters {
            public const string PlatformID = "Platform_ID";
            public const string AlgVerMajor = "AlgVer_Major";
            public const string AlgVerMinor = "AlgVer_Minor";
            public const string AlgVerBuild = "AlgVer_Build";
            public const string MANFID = "MANF_ID";
			public const string LayoutVersion = "LayoutVersion";
			public const string ModelID = "ModelID";
            
            /// <summary>
            /// The reserve keys are numbered 1 to 10, with no reserve 0.
            /// </summary>
            public const string MANFreserve1 = "MANF_reserve_1";
            public const string MANFreserve2 = "MANF_reserve_2";
            public const string MANFreserve3 = "MANF_reserve_3";
            public const string MANFreserve4 = "MANF_reserve_4";
            public const string MANFreserve5 = "MANF_reserve_5";
            public const string MANFreserve6 = "MANF_reserve_6";
            public const string MANFreserve7 = "MANF_reserve_7";
            public const string MANFreserve8 = "MANF_reserve_8";
            public const string MANFreserve9 = "MANF_reserve_9";
            public const string MANFreserve10 = "MANF_reserve_10";

			/// <summary>
			/// These four values are identical to their field names, with no underscores.
			/// </summary>
			public const string Ear = "Ear";
			public const string TubeType = "TubeType";
			public const string TipType = "TipType";
			public const string Nl2Experience = "Nl2Experience";
		}

        /// <summary>
        /// Four groups, Noise_Filter1, Noise_Filter2, Output_Filter1 and Output_Filter2, each have
        /// five keys, A0, A1, A2, B1 and B2, for 20 keys in all; no B0 key is declared.
        /// </summary>
        public class BiquadParameters {
            /// <summary>
            /// In this first group A1 is declared before A0; declaration order has no effect on
            /// const values, so lookups by name behave the same.
            /// </summary>
            public const string NoiseFilter1_A1 = "Noise_Filter1_A1";
            public const string NoiseFilter1_A0 = "Noise_Filter1_A0";
            public const string NoiseFilter1_A2 = "Noise_Filter1_A2";
            public const string NoiseFilter1_B1 = "Noise_Filter1_B1";
            public const string NoiseFilter1_B2 = "Noise_Filter1_B2";

            public const string NoiseFilter2_A0 = "Noise_Filter2_A0";
            public const string NoiseFilter2_A1 = "Noise_Filter2_A1";
            public const string NoiseFilter2_A2 = "Noise_Filter2_A2";
            public const string NoiseFilter2_B1 = "Noise_Filter2_B1";
            public const string NoiseFilter2_B2 = "Noise_Filter2_B2";

            public const string OutputFilter1_A0 = "Output_Filter1_A0";
            public const string OutputFilter1_A1 = "Output_Filter1_A1";
            public const string OutputFilter1_A2 = "Output_Filter1_A2";
            public const string OutputFilter1_B1 = "Output_Filter1_B1";
            public const string OutputFilter1_B2 = "Output_Filter1_B2";

            public const string OutputFilter2_A0 = "Output_Filter2_A0";
            public const string OutputFilter2_A1 = "Output_Filter2_A1";
            public const string OutputFilter2_A2 = "Output_Filter2_A2";
            public const string OutputFilter2_B1 = "Output_Filter2_B1";
            public const string OutputFilter2_B2 = "Output_Filter2_B2";
        }

		/// <summary>
		/// Three battery keys come first, then a block of twelve keys for each program from Pgm1 to
		/// Pgm6, then eight runtime histogram bins and two runtime keys without a program prefix: 3
		/// + 72 + 8 + 2 = 85 keys.
		/// </summary>
		public class DataLogParameters {
			public const string BatteryChangesCount = "Battery_Changes_count";
			public const string BatteryChangesMins = "Battery_Changes_mins";
			public const string BatteryLifeavgmins = "Battery_Life_avg_mins";
			/// <summary>
			/// Each program block pairs a _count key with a _pctX10 key for each of the levels 50,
			/// 60, 70, 80 and 90, then adds a runtime-since-reset key and a VC average key. For
			/// program 3 at level 70, the pair is Pgm3_Envir_Lvl_70_count and
			/// Pgm3_Envir_Lvl_70_pctX10.
			/// </summary>
			public const string Pgm1EnvirLvl50count = "Pgm1_Envir_Lvl_50_count";
			public const string Pgm1EnvirLvl50pctX10 = "Pgm1_Envir_Lvl_50_pctX10";
			public const string Pgm1EnvirLvl60count = "Pgm1_Envir_Lvl_60_count";
			public const string Pgm1EnvirLvl60pctX10 = "Pgm1_Envir_Lvl_60_pctX10";
			public const string Pgm1EnvirLvl70count = "Pgm1_Envir_Lvl_70_count";
			public const string Pgm1EnvirLvl70pctX10 = "Pgm1_Envir_Lvl_70_pctX10";
			public const string Pgm1EnvirLvl80count = "Pgm1_Envir_Lvl_80_count";
			public const string Pgm1EnvirLvl80pctX10 = "Pgm1_Envir_Lvl_80_pctX10";
			public const string Pgm1EnvirLvl90count = "Pgm1_Envir_Lvl_90_count";
			public const string Pgm1EnvirLvl90pctX10 = "Pgm1_Envir_Lvl_90_pctX10";
			/// <summary>
			/// This key is for one program only; the keys without a Pgm prefix,
			/// Runtime_Since_Reset_mins and Runtime_Since_Power_On_mins, are separate entries at
			/// the end of this class.
			/// </summary>
			public const string Pgm1RuntimeSinceResetMins = "Pgm1_Runtime_Since_Reset_mins";
			public const string Pgm1VCdBavg = "Pgm1_VC_dB_avg";
			public const string Pgm2EnvirLvl50count = "Pgm2_Envir_Lvl_50_count";
			public const string Pgm2EnvirLvl50pctX10 = "Pgm2_Envir_Lvl_50_pctX10";
			public const string Pgm2EnvirLvl60count = "Pgm2_Envir_Lvl_60_count";
			public const string Pgm2EnvirLvl60pctX10 = "Pgm2_Envir_Lvl_60_pctX10";
			public const string Pgm2EnvirLvl70count = "Pgm2_Envir_Lvl_70_count";
			public const string Pgm2EnvirLvl70pctX10 = "Pgm2_Envir_Lvl_70_pctX10";
			public const string Pgm2EnvirLvl80count = "Pgm2_Envir_Lvl_80_count";
			public const string Pgm2EnvirLvl80pctX10 = "Pgm2_Envir_Lvl_80_pctX10";
			public const string Pgm2EnvirLvl90count = "Pgm2_Envir_Lvl_90_count";
			public const string Pgm2EnvirLvl90pctX10 = "Pgm2_Envir_Lvl_90_pctX10";
			public const string Pgm2RuntimeSinceResetMins = "Pgm2_Runtime_Since_Reset_mins";
			public const string Pgm2VCdBavg = "Pgm2_VC_dB_avg";
			public const string Pgm3EnvirLvl50count = "Pgm3_Envir_Lvl_50_count";
			public const string Pgm3EnvirLvl50pctX10 = "Pgm3_Envir_Lvl_50_pctX10";
			public const string Pgm3EnvirLvl60count = "Pgm3_Envir_Lvl_60_count";
			public const string Pgm3EnvirLvl60pctX10 = "Pgm3_Envir_Lvl_60_pctX10";
			public const string Pgm3EnvirLvl70count = "Pgm3_Envir_Lvl_70_count";
			public const string Pgm3EnvirLvl70pctX10 = "Pgm3_Envir_Lvl_70_pctX10";
			public const string Pgm3EnvirLvl80count = "Pgm3_Envir_Lvl_80_count";
			public const string Pgm3EnvirLvl80pctX10 = "Pgm3_Envir_Lvl_80_pctX10";
			public const string Pgm3EnvirLvl90count = "Pgm3_Envir_Lvl_90_count";
			public const string Pgm3EnvirLvl90pctX10 = "Pgm3_Envir_Lvl_90_pctX10";
			public const string Pgm3RuntimeSinceResetMins = "Pgm3_Runtime_Since_Reset_mins";
			public const string Pgm3VCdBavg = "Pgm3_VC_dB_avg";
			public const string Pgm4EnvirLvl50count = "Pgm4_Envir_Lvl_50_count";
			public const string Pgm4EnvirLvl50pctX10 = "Pgm4_Envir_Lvl_50_pctX10";
			public const string Pgm4EnvirLvl60count = "Pgm4_Envir_Lvl_60_count";
			public const string Pgm4EnvirLvl60pctX10 = "Pgm4_Envir_Lvl_60_pctX10";
			public const string Pgm4EnvirLvl70count = "Pgm4_Envir_Lvl_70_count";
			public const string Pgm4EnvirLvl70pctX10 = "Pgm4_Envir_Lvl_70_pctX10";
			public const string Pgm4EnvirLvl80count = "Pgm4_Envir_Lvl_80_count";
			public const string Pgm4EnvirLvl80pctX10 = "Pgm4_Envir_Lvl_80_pctX10";
			public const string Pgm4EnvirLvl90count = "Pgm4_Envir_Lvl_90_count";
			public const string Pgm4EnvirLvl90pctX10 = "Pgm4_Envir_Lvl_90_pctX10";
			public const string Pgm4RuntimeSinceResetMins = "Pgm4_Runtime_Since_Reset_mins";
			public const string Pgm4VCdBavg = "Pgm4_VC_dB_avg";
			public const string Pgm5EnvirLvl50count = "Pgm5_Envir_Lvl_50_count";
			public const string Pgm5EnvirLvl50pctX10 = "Pgm5_Envir_Lvl_50_pctX10";
			public const string Pgm5EnvirLvl60count = "Pgm5_Envir_Lvl_60_count";
			public const string Pgm5EnvirLvl60pctX10 = "Pgm5_Envir_Lvl_60_pctX10";
			public const string Pgm5EnvirLvl70count = "Pgm5_Envir_Lvl_70_count";
			public const string Pgm5EnvirLvl70pctX10 = "Pgm5_Envir_Lvl_70_pctX10";
			public const string Pgm5EnvirLvl80count = "Pgm5_Envir_Lvl_80_count";
			public const string Pgm5EnvirLvl80pctX10 = "Pgm5_Envir_Lvl_80_pctX10";
			public const string Pgm5EnvirLvl90count = "Pgm5_Envir_Lvl_90_count";
			public const string Pgm5EnvirLvl90pctX10 = "Pgm5_Envir_Lvl_90_pctX10";
			public const string Pgm5RuntimeSinceResetMins = "Pgm5_Runtime_Since_Reset_mins";
			public const string Pgm5VCdBavg = "Pgm5_VC_dB_avg";
			public const string Pgm6EnvirLvl50count = "Pgm6_Envir_Lvl_50_count";
			public const string Pgm6EnvirLvl50pctX10 = "Pgm6_Envir_Lvl_50_pctX10";
			public const string Pgm6EnvirLvl60count = "Pgm6_Envir_Lvl_60_count";
			public const string Pgm6EnvirLvl60pctX10 = "Pgm6_Envir_Lvl_60_pctX10";
			public const string Pgm6EnvirLvl70count = "Pgm6_Envir_Lvl_70_count";
			public const string Pgm6EnvirLvl70pctX10 = "Pgm6_Envir_Lvl_70_pctX10";
			public const string Pgm6EnvirLvl80count = "Pgm6_Envir_Lvl_80_count";
			public const string Pgm6EnvirLvl80pctX10 = "Pgm6_Envir_Lvl_80_pctX10";
			public const string Pgm6EnvirLvl90count = "Pgm6_Envir_Lvl_90_count";
			public const string Pgm6EnvirLvl90pctX10 = "Pgm6_Envir_Lvl_90_pctX10";
			public const string Pgm6RuntimeSinceResetMins = "Pgm6_Runtime_Since_Reset_mins";
			public const string Pgm6VCdBavg = "Pgm6_VC_dB_avg";
			/// <summary>
			/// The histogram bins are numbered 1 to 8.
			/// </summary>
			public const string RuntimeHistogramBin1 = "Runtime_Histogram_Bin_1";
			public const string RuntimeHistogramBin2 = "Runtime_Histogram_Bin_2";
			public const string RuntimeHistogramBin3 = "Runtime_Histogram_Bin_3";
			public const string RuntimeHistogramBin4 = "Runtime_Histogram_Bin_4";
			public const string RuntimeHistogramBin5 = "Runtime_Histogram_Bin_5";
			public const string RuntimeHistogramBin6 = "Runtime_Histogram_Bin_6";
			public const string RuntimeHistogramBin7 = "Runtime_Histogram_Bin_7";
			public const string RuntimeHistogramBin8 = "Runtime_Histogram_Bin_8";
			public const string RuntimeSincePowerOnMins = "Runtime_Since_Power_On_mins";
			public const string RuntimeSinceResetMins = "Runtime_Since_Reset_mins";
		}
		/// <summary>
		/// With disposing true, as in the usual dispose pattern for an explicit Dispose, this level
		/// releases managed resources and then calls base.Dispose(true). With false, the finalizer
		/// path, it releases unmanaged resources only and calls base.Dispose(false). The finally
		/// blocks make the base call run even when the release step throws, so G_Common still gets
		/// its turn.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing ) {
			if( disposing ) {
				try {
					// This call binds to this class's own private ReleaseManaged; the private
					// methods of the same name in derived classes are not overrides and are not
					// reached from here.
					this.ReleaseManaged();
				}
				finally {
					base.Dispose( true );
				}
			}
			else {
				try {
					this.ReleaseUnmanaged();
				}
				finally {
					base.Dispose( false );
				}
			}
		}
		/// <summary>
		/// This field is private to this class, so the _disposed fields in G_Audion16 and
		/// G_Audion16plus are separate fields with their own values.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// At this level, ReleaseUnmanaged is reached only from the false branch of Dispose; the
		/// true branch calls ReleaseManaged alone.
		/// </summary>
		private void ReleaseUnmanaged() {
		}
		private void ReleaseManaged() {
		}
		/// <summary>
		/// This is the only constructor declared here, so every constructor of a derived class
		/// chains to it and starts with the private flag set to false.
		/// </summary>
		public G_Audion16_Common() {
			this._disposed = false;
		}
	}
}
