using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Noah4VerCA;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Session = Microsoft.Deployment.WindowsInstaller.Session;
using Xunit;

namespace Tests {
	public class InstallerTests {
		const string NoahKey = @"SOFTWARE\WOW6432Node\PRIVEVEX\Installationinfo\Noah\v4";
		const string Data = "VPN4RES=/m/button.dll;MODNAME=Fitting;VERSION=1.2;EXE=/m/fit.exe";

		public InstallerTests() {
			// xUnit makes a new instance for every test, so this runs before each one.
			TestNoah.Fresh();
		}

		static void RecordNoah( string version ) {
			// With throwOnMissingSubKey false, a missing key is no error; a null version leaves
			// the key absent, so the check finds no Noah.
			Registry.LocalMachine.DeleteSubKeyTree( NoahKey, false );
			if( version != null ) {
				using( RegistryKey key = Registry.LocalMachine.CreateSubKey( NoahKey ) ) {
					key.SetValue( "Installed", 1 );
					key.SetValue( "Version", version );
				}
			}
		}

		static List<ModuleRegistration> Modules() {
			return NoahService.Read( db => db.Modules );
		}

		/// <summary>
		/// Build 1935 is one below the minimum and 1936 equals it. "4.10" passing shows the parts
		/// compare as numbers, not text. "4.3", with no build, is treated as too old.
		/// </summary>
		[Theory]
		[InlineData( "4.3.0.1935", ActionResult.UserExit )]
		[InlineData( "4.3.0.1936", ActionResult.Success )]
		[InlineData( "4.10.0.0", ActionResult.Success )]
		[InlineData( "4.3", ActionResult.UserExit )]
		[InlineData( null, ActionResult.UserExit )]
		public void VersionCheckAgainstMinimum( string version, ActionResult expected ) {
			RecordNoah( version );
			var session = new Session( "" );
			Assert.Equal( expected, CustomActions.NOAH4VersionCheck( session ) );
			if( expected == ActionResult.UserExit ) {
				// The refusal message must name the minimum version.
				Assert.Contains( "4.3.0.1936", session.Shown.Single() );
			}
		}

		[Fact]
		public void NoahIsRunningFollowsTheService() {
			Assert.Equal( ActionResult.Success, CustomActions.NoahIsRunning( new Session( "" ) ) );
			NoahService.Stop();
			var session = new Session( "" );
			Assert.Equal( ActionResult.UserExit, CustomActions.NoahIsRunning( session ) );
			Assert.Single( session.Shown );
		}

		[Fact]
		public void RegisterThenUnregisterTheModule() {
			Assert.Equal( ActionResult.Success, CustomActions.RegisterModule( new Session( Data ) ) );
			ModuleRegistration module = Modules().Single();
			// The id packs two numbers as (high << 16) + low, here 48 * 65536 + 25 = 3145753.
			Assert.Equal( (48 << 16) + 25, module.Id );
			Assert.Equal( new[] { "Fitting", "1.2", "/m/fit.exe", "/m/button.dll" }, new[] { module.Name, module.Version, module.ExePath, module.ButtonDllPath } );
			// The same six data types are registered for make and for show, in this order.
			var types = new[] { "129/100", "130/100", "131/100", "132/100", "136/0", "137/0" };
			Assert.Equal( types, module.ActionMake.Select( d => d.TypeCode + "/" + d.FmtStd ) );
			Assert.Equal( types, module.ActionShow.Select( d => d.TypeCode + "/" + d.FmtStd ) );
			Assert.Equal( ActionResult.Success, CustomActions.UnRegisterModule( new Session( "" ) ) );
			Assert.Empty( Modules() );
		}

		[Fact]
		public void RegisterFailsOnMissingKeyOrNoahDown() {
			var session = new Session( "VPN4RES=x;MODNAME=y;VERSION=1" );
			Assert.Equal( ActionResult.Failure, CustomActions.RegisterModule( session ) );
			Assert.Contains( "EXE", session.Shown.Single() );
			NoahService.Stop();
			// With the service stopped, registration fails and leaves no module behind.
			Assert.Equal( ActionResult.Failure, CustomActions.RegisterModule( new Session( Data ) ) );
			NoahService.Start();
			Assert.Empty( Modules() );
		}

		[Fact]
		public void RegistrationKeepsOrderSkipsEmptyProtocolsAndConverters() {
			var data = new RegistrationData {
				ModuleName = "M", Version = "1", ManufacturerId = 3, ManufacturerModuleId = 7,
				ActionMake = new List<Registration.DataType> {
					new Registration.DataType { DataTypeCode = 131, DataFmtStd = 100 },
					new Registration.DataType { DataTypeCode = 1, DataFmtStd = 5 } },
				Protocols = new List<Registration.Protocol> {
					new Registration.Protocol { Code = 1 },
					new Registration.Protocol { Code = 2, DataTypes = new List<Registration.DataType> { new Registration.DataType { DataTypeCode = 9, DataFmtStd = 1 } } } },
				ModuleAlias = new List<Registration.ModuleAlias> { new Registration.ModuleAlias { ManufacturerId = 3, ModuleId = 8 } }
			};
			using( var registration = new Registration() ) {
				Assert.True( registration.RegisterModule( data ) );
				Assert.True( registration.RegisterActionConverter( "conv.dll", 131, 100, 200, true ) );
				// Only the same four values, including the validate flag true, remove the
				// converter; with false nothing is found.
				Assert.False( registration.UnRegisterActionConverter( 131, 100, 200, false ) );
				Assert.True( registration.UnRegisterActionConverter( 131, 100, 200, true ) );
			}
			ModuleRegistration module = Modules().Single();
			Assert.Equal( new[] { "131/100", "1/5" }, module.ActionMake.Select( d => d.TypeCode + "/" + d.FmtStd ) );
			// No ActionShow was given, so it stays null rather than an empty list.
			Assert.Null( module.ActionShow );
			// Protocol 1 has no data types and is left out; only protocol 2 is kept.
			Assert.Equal( 2, module.Protocols.Single().ProtocolCode );
			// The alias id packs manufacturer 3 and module 8: 3 * 65536 + 8 = 196616.
			Assert.Equal( (3 << 16) + 8, module.Aliases.Single().AlId );
			Assert.Empty( NoahService.Read( db => db.Converters ) );
			data.Dispose();
			Assert.Null( data.ActionMake );
		}

		[Fact]
		public void VersionOfMoreThanTwentyCharactersIsRejected() {
			// Twenty characters is the longest version accepted; a rejected set keeps the old
			// value.
			var data = new RegistrationData { Version = new string( '1', 20 ) };
			Assert.Throws<ArgumentException>( () => data.Version = new string( '1', 21 ) );
			Assert.Equal( 20, data.Version.Length );
		}
	}
}
