using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIVEVEX.Noah.CommonUtil;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Xunit;

namespace Tests {
	public class M2Tests {
		/// <summary>Runs the module example as Noah starts a module, with a launch command line.</summary>
		static string Launch( string commandLine ) {
			// The module path is quoted so a base directory with spaces stays one argument. The
			// launch command line is appended as it is.
			var start = new ProcessStartInfo( "mono", "\"" + Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Module.exe" ) + "\" " + commandLine ) {
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			};
			// The started module uses the same database as this test's Noah service.
			start.EnvironmentVariables["NOAH_DATABASE"] = NoahService.DatabasePath;
			using( Process process = Process.Start( start ) ) {
				// Stderr is drained asynchronously while stdout is read to its end. Otherwise a
				// child blocked on a full stderr pipe would never close stdout.
				process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		[Fact]
		public void LaunchedModuleGetsItsActionInLaunchInfo() {
			TestNoah.Fresh();
			TestModule.Register( 48, 25 );
			NoahScreens.SelectPatient( NoahScreens.CreatePatient( "Jane", "Doe", new DateTime( 1950, 1, 1 ) ) );
			NoahScreens.SelectUser( NoahScreens.CreateUser( "Ann Smith", "AS" ) );
			int actionId = NoahScreens.AddAction( TestModule.ModuleId, "Audiogram" );
			// An unbound action that Noah no longer holds leaves the launch info without one.
			string commandLine = Util.MakeCmdLineModuleAPI( new CmdLineModuleAPI( TestModule.ModuleId, actionId, actionId + 1, null, null, null ) );

			string output = Launch( commandLine );

			Assert.Contains( "connected as module " + TestModule.ModuleId + "; launch info: action " + actionId + ", unbound action -,", output );
			Assert.Contains( "disconnected", output );
		}

		[Fact]
		public void CommandLineRoundTripsThroughMakeAndParse() {
			// 3145753 is (48 << 16) + 25, module 48/25.
			var made = new CmdLineModuleAPI( 3145753, 7, 8, 9, new DateTime( 2024, 5, 6, 7, 8, 9, DateTimeKind.Utc ), true );
			// Splitting on spaces works only because no generated token holds a space.
			// "module.exe" fills the program-name slot the parser expects first.
			string[] argv = new[] { "module.exe" }.Concat( Util.MakeCmdLineModuleAPI( made ).Split( ' ' ) ).ToArray();

			CmdLineModuleAPI parsed = Util.ParseCmdLineModuleAPI( argv );

			Assert.Equal( new object[] { made.ModuleID, made.ActionID, made.UnboundActionID, made.ArchivedActionID, made.ActionGroup, made.Print },
				new object[] { parsed.ModuleID, parsed.ActionID, parsed.UnboundActionID, parsed.ArchivedActionID, parsed.ActionGroup, parsed.Print } );
		}

		[Fact]
		public void UnregisteredModuleFailsToConnect() {
			using( var module = new TestModule() ) {
				var other = new Privevex.Noah.Modules.ModuleAPI();
				var error = Assert.Throws<InvalidOperationException>( () => other.Connect( ( 48 << 16 ) + 26, module ) );
				Assert.Contains( NCRCode.ModuleNotRegistered.ToString(), error.Message );
			}
		}

		[Fact]
		public void GuardsRefuseSecondConnectAndCallsOutsideTheConnection() {
			Assert.Throws<InvalidOperationException>( () => new Privevex.Noah.Modules.ModuleAPI().IsNoahAlive() );
			var module = new TestModule();
			Assert.Throws<InvalidOperationException>( () => module.Api.Connect( TestModule.ModuleId, module ) );
			Assert.Throws<ArgumentNullException>( () => new Privevex.Noah.Modules.ModuleAPI().Connect( TestModule.ModuleId, null ) );
			// Disposed explicitly rather than by using, so the call after disposal can be checked.
			module.Dispose();
			Assert.Throws<ObjectDisposedException>( () => module.Api.IsNoahAlive() );
		}

		[Fact]
		public void ModuleConnectsAgainAfterDispose() {
			using( var first = new TestModule() ) {
				Assert.True( first.Api.IsNoahAlive() );
			}
			// A second connection succeeds only if disposing the first one released it.
			using( var second = new TestModule() ) {
				Assert.True( second.Api.IsNoahAlive() );
			}
		}

		[Fact]
		public void CallbackAnswersReachNoah() {
			using( var module = new TestModule() ) {
				int other = NoahScreens.CreatePatient( "Max", "Moe", new DateTime( 1960, 1, 1 ) );
				// With both answers false, Noah must refuse to switch and to close, and the
				// current patient stays.
				module.SwitchAnswer = false;
				module.DisconnectAnswer = false;

				Assert.False( NoahScreens.SwitchPatient( other ) );
				Assert.False( NoahScreens.AskToClose() );
				Assert.Equal( module.PatientId, NoahService.Read( db => db.CurrentPatientId ) );

				module.SwitchAnswer = true;
				Assert.True( NoahScreens.SwitchPatient( other ) );
				Assert.Equal( other, NoahService.Read( db => db.CurrentPatientId ) );
			}
		}
	}
}
