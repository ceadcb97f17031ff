using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIVEVEX.Noah.CommonUtil;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Xunit;
using Action = Privevex.Noah.Modules.Action;
using Module = Privevex.Noah.Modules.Module;

namespace Tests {
	public class M10Tests {
		/// <summary>
		/// Module ids pack the manufacturer id into the high 16 bits and the manufacturer's module
		/// id into the low ones: 48 &lt;&lt; 16 is 3,145,728, plus 26 gives 3,145,754.
		/// </summary>
		const int LaunchedId = ( 48 << 16 ) + 26;

		/// <summary>Registers module 48/26, whose program (and IMC server) writes the arguments it is
		/// started with, one a line, to "PROGRAM.args".</summary>
		static string RegisterLaunchedModule() {
			string program = Path.Combine( Path.GetTempPath(), "launched-" + Guid.NewGuid().ToString( "N" ) + ".sh" );
			// The arguments go to a temporary file that is then renamed, so "PROGRAM.args" appears
			// only once it is complete. LaunchedWith starts reading as soon as the file exists and
			// would otherwise read a partial list. Each argument takes one line, even if it holds
			// spaces.
			File.WriteAllText( program, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"\n" );
			// Without the execute bit, Noah could not start the registered path.
			Process.Start( "chmod", "+x " + program ).WaitForExit();
			using( var registration = new Registration() ) {
				// The same script serves as the executable and as the IMC server, so both launch
				// paths write the same arguments file.
				registration.RegisterModule( new RegistrationData { ModuleName = "Launched", Version = "1", ManufacturerId = 48, ManufacturerModuleId = 26, ExePath = program, IMCServer = program } );
			}
			return program;
		}

		/// <summary>The launch values the started program got, read as the started module reads them.</summary>
		static CmdLineModuleAPI LaunchedWith( string program ) {
			string args = program + ".args";
			// Polls for at most 200 × 50 ms, about 10 seconds. If the file never appears,
			// ReadAllLines throws and the test fails there.
			for( int i = 0; i < 200 && !File.Exists( args ); i++ ) {
				Thread.Sleep( 50 );
			}
			// The program path comes first, in the place where the parser expects the program name
			// (as in M2Tests), and the written arguments follow it.
			return new CmdLineModuleAPI( new[] { program }.Concat( File.ReadAllLines( args ) ).ToArray() );
		}

		[Fact]
		public void CloseAndLaunchWithActionStartsTheModuleWithTheAction() {
			using( var module = new TestModule() ) {
				string program = RegisterLaunchedModule();
				var api = M8Tests.Reconnect( module );
				int actionId = api.CurrentSession.Actions.Add( new Action { Description = "handed on", DataType = new DataType( 131, 100, 0 ) } );
				// The action is read back from the patient, so the one handed on is Noah's copy
				// with its assigned id.
				Action action = api.CurrentPatient.Sessions.SelectMany( s => s.Actions ).Single( a => a.Id == actionId );
				api.CloseAndLaunchWithAction( api.Modules.Single( m => m.ModuleId == LaunchedId ), action );
				CmdLineModuleAPI launched = LaunchedWith( program );
				Assert.Equal( LaunchedId, launched.ModuleID );
				Assert.Equal( actionId, launched.ActionID );
				Assert.Null( launched.UnboundActionID );
				// Closing for the launch disposes this connection, so no later call on it may
				// succeed.
				Assert.Throws<ObjectDisposedException>( () => api.CurrentPatient );
			}
		}

		[Fact]
		public void CloseAndLaunchWithUnboundActionPutsItsIdInTheUnboundSlot() {
			using( var module = new TestModule() ) {
				string program = RegisterLaunchedModule();
				var api = M8Tests.Reconnect( module );
				api.UnboundActionCollection.Add( new UnboundAction { Description = "handed on", DataType = new DataType( 131, 100, 0 ) } );
				UnboundAction unbound = api.UnboundActionCollection.Last();
				api.CloseAndLaunchWithUnboundAction( api.Modules.Single( m => m.ModuleId == LaunchedId ), unbound );
				CmdLineModuleAPI launched = LaunchedWith( program );
				Assert.Equal( LaunchedId, launched.ModuleID );
				Assert.Equal( unbound.Id, launched.UnboundActionID );
				Assert.Null( launched.ActionID );
				Assert.Null( launched.ArchivedActionID );
			}
		}

		[Fact]
		public void LaunchWithNoActionCarriesNone() {
			using( var module = new TestModule() ) {
				string program = RegisterLaunchedModule();
				var api = M8Tests.Reconnect( module );
				// An action that is not in Noah (id 0) counts as none.
				api.CloseAndLaunchWithAction( api.Modules.Single( m => m.ModuleId == LaunchedId ), new Action() );
				CmdLineModuleAPI launched = LaunchedWith( program );
				Assert.Equal( LaunchedId, launched.ModuleID );
				Assert.Null( launched.ActionID );
				Assert.Null( launched.UnboundActionID );
			}
		}

		[Fact]
		public void LaunchIMCModuleStartsItsServerThroughNoah() {
			using( var module = new TestModule() ) {
				string program = RegisterLaunchedModule();
				using( var api = M8Tests.Reconnect( module ) ) {
					Module launched = api.Modules.Single( m => m.ModuleId == LaunchedId );
					launched.LaunchIMCModule( new object() );
					Assert.Equal( LaunchedId, LaunchedWith( program ).ModuleID );
					// Noah keeps the IMC request keyed by the launched module's id, with the
					// requesting module's id as its value.
					Assert.Equal( TestModule.ModuleId, NoahService.Read( db => db.ImcRequests[LaunchedId] ) );
					launched.CloseIMC();
					// A server that does not start: the request is withdrawn.
					File.Delete( program );
					Assert.Throws<InvalidOperationException>( () => launched.LaunchIMCModule( new object() ) );
					Assert.False( NoahService.Read( db => db.ImcRequests.ContainsKey( LaunchedId ) ) );
				}
			}
		}
	}
}
