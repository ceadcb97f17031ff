using System;
using GenericAudion16;

// Plays the device library's caller: creates Audion16 objects, names a few parameters and
// prints both classes' live-object counts after each step.
class Program {
	/// <summary>
	/// GetObjectCount is called through these instances, so both have to exist before Counts is
	/// first called.
	/// </summary>
	static G_Audion16 probe;
	static G_Audion16plus plusProbe;

	static void Counts( string step ) {
		Console.WriteLine( "{0,-28} G_Audion16={1} G_Audion16plus={2}", step,
			probe.GetObjectCount(), plusProbe.GetObjectCount() );
	}

	static void Main( string[] args ) {
		// These static parameter names are read before any object exists, so they leave the counts
		// at their starting values.
		Console.WriteLine( "Status: {0}, {1}", G_Audion16.StatusParameters.VcPos, G_Audion16.StatusParameters.ChecksumOkay );
		Console.WriteLine( "Configuration: {0}", G_Audion16.ConfigurationParameters.VCNumSteps );
		Console.WriteLine( "Plus MDA: {0} beside inherited {1}", G_Audion16plus.MdaParameters.AlgFeatureID, G_Audion16plus.MdaParameters.AlgVerMajor );
		Console.WriteLine( "Plus data log: {0}", G_Audion16plus.DataLogEventParams.BatteryVoltsX100 );
		probe = new G_Audion16();
		plusProbe = new G_Audion16plus();
		Counts( "create one of each" );
		var second = new G_Audion16plus();
		Counts( "create G_Audion16plus" );
		second.Dispose();
		Counts( "dispose G_Audion16plus" );
		// Disposing the same object a second time shows whether the count drops again.
		second.Dispose();
		Counts( "dispose it again" );
		plusProbe.Dispose();
		Counts( "dispose G_Audion16plus" );
		probe.Dispose();
		Counts( "dispose G_Audion16" );
	}
}
