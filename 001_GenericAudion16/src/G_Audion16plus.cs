/*
 * Declares G_Audion16plus, a COM-visible subclass of G_Audion16 that adds data-log event keys, an
 * extra Alg_Feature_ID key, its own disposal step and its own object counter. Its Dispose releases
 * this level first and passes the flag to G_Audion16.Dispose. That method passes it to
 * G_Audion16_Common, which passes it to G_Common, so cleanup runs from the most derived class to
 * the base.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using GenericCommon;

namespace GenericAudion16 {
	[Guid("73D5E20F-34CD-4FF5-90B0-74D33B15231C"), ProgId("GenericAudion16.G_Audion16plus.50")]
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
	public partial class G_Audion16plus : G_Audion16 {

		/// <summary>
		/// The band key fields start with F because their values begin with digits, as in
		/// 0500_Hz_current_dBSPL, and a C# identifier cannot. Loop gain and oscillation count each
		/// have 14 keys, covering 1000 to 7500 Hz in steps of 500.
		/// </summary>
		public class DataLogEventParams {
			public const string MasterClock = "Master_Clock_seconds";
			public const string EventCode = "Event_Code";
			public const string Program = "Event_Program";
			public const string Volume = "Event_Volume";
			public const string BatteryVoltsX100 = "Battery_voltsX100";
			public const string FullBandcurrent = "Full_Band_current_dBSPL";
			public const string F0500current = "0500_Hz_current_dBSPL";
			public const string F1000current = "1000_Hz_current_dBSPL";
			public const string F2000current = "2000_Hz_current_dBSPL";
			public const string F4000current = "4000_Hz_current_dBSPL";
			public const string FullBandavg = "Full_Band_avg_dBSPL";
			public const string F0500avg = "0500_Hz_avg_dBSPL";
			public const string F1000avg = "1000_Hz_avg_dBSPL";
			public const string F2000avg = "2000_Hz_avg_dBSPL";
			public const string F4000avg = "4000_Hz_avg_dBSPL";
			public const string F1000LoopGain = "1000_Hz_Loop_Gain";
			public const string F1500LoopGain = "1500_Hz_Loop_Gain";
			public const string F2000LoopGain = "2000_Hz_Loop_Gain";
			public const string F2500LoopGain = "2500_Hz_Loop_Gain";
			public const string F3000LoopGain = "3000_Hz_Loop_Gain";
			public const string F3500LoopGain = "3500_Hz_Loop_Gain";
			public const string F4000LoopGain = "4000_Hz_Loop_Gain";
			public const string F4500LoopGain = "4500_Hz_Loop_Gain";
			public const string F5000LoopGain = "5000_Hz_Loop_Gain";
			public const string F5500LoopGain = "5500_Hz_Loop_Gain";
			public const string F6000LoopGain = "6000_Hz_Loop_Gain";
			public const string F6500LoopGain = "6500_Hz_Loop_Gain";
			public const string F7000LoopGain = "7000_Hz_Loop_Gain";
			public const string F7500LoopGain = "7500_Hz_Loop_Gain";
			public const string F1000count = "1000_Hz_Oscillation_count";
			public const string F1500count = "1500_Hz_Oscillation_count";
			public const string F2000count = "2000_Hz_Oscillation_count";
			public const string F2500count = "2500_Hz_Oscillation_count";
			public const string F3000count = "3000_Hz_Oscillation_count";
			public const string F3500count = "3500_Hz_Oscillation_count";
			public const string F4000count = "4000_Hz_Oscillation_count";
			public const string F4500count = "4500_Hz_Oscillation_count";
			public const string F5000count = "5000_Hz_Oscillation_count";
			public const string F5500count = "5500_Hz_Oscillation_count";
			public const string F6000count = "6000_Hz_Oscillation_count";
			public const string F6500count = "6500_Hz_Oscillation_count";
			public const string F7000count = "7000_Hz_Oscillation_count";
			public const string F7500count = "7500_Hz_Oscillation_count";
		}

		/// <summary>
		/// This class has the same name as the inherited nested class, so through G_Audion16plus
		/// this one is found. Because it derives from that class, MdaParameters.MDA0 and the other
		/// inherited constants still resolve here, along with AlgFeatureID.
		/// </summary>
		public class MdaParameters : G_Audion16_Common.MdaParameters {
			public const string AlgFeatureID = "Alg_Feature_ID";
		}

		/// <summary>
		/// Its base is the common MdaParameters, not the common DetectParameters. Through this name
		/// the identity keys, the MDA_n slots and AlgFeatureID resolve, but MANF_reserve_n, Ear and
		/// the other keys of the common DetectParameters do not.
		/// </summary>
		public class DetectParameters : G_Audion16_Common.MdaParameters {
			public const string AlgFeatureID = "Alg_Feature_ID";
		}

		private bool _disposed;
		/// <summary>
		/// This static counter is separate from G_Audion16's private field of the same name;
		/// GetObjectCount is overridden below, so a G_Audion16plus reports this counter.
		/// </summary>
		private static UInt32 objectCounter = 0;
		private void ReleaseManaged() {
			if( this._disposed == false ) {
				this.ReleaseUnmanaged();
			}
		}
		public override System.UInt32 GetObjectCount() {
			return objectCounter;
		}
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing ) {
			if( disposing ) {
				try {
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
	}
}
