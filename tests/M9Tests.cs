using System;
using System.Linq;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Xunit;

namespace Tests {
	public class M9Tests {
		[Fact]
		public void ModuleIdentifiesAndSelectsPatients() {
			using( var module = new TestModule() ) {
				int other = NoahScreens.CreatePatient( "John", "Roe", new DateTime( 1960, 2, 2 ) );
				// The identification is attached to the patient selected when it is stored.
				module.Api.PutInfoByPatientID( "VP-0001" );
				int[] ids, byName;
				module.Api.GetPatientIDsByInfo( "VP-*", out ids );
				Assert.Equal( new[] { module.PatientId }, ids );
				// Passed as object, the string is read as a field and a pattern, so it searches
				// last names starting with R.
				Assert.True( module.Api.GetPatientIDsByInfo( (object)"LastName|R*", out byName ) );
				Assert.Equal( new[] { other }, byName );

				int selected;
				Assert.True( module.Api.SetPatientByInfo( byName, out selected ) );
				Assert.Equal( new object[] { other, other, "Roe" }, new object[] { selected, module.Api.CurrentPatient.Id, module.Api.CurrentPatient.LastName } );
				Assert.True( module.Api.StartNoahGUI() );
				Assert.Equal( 1, NoahService.Read( db => db.GuiRequests ) );
			}
		}

		[Fact]
		public void UnknownOrDeletedIdentificationFindsNoPatient() {
			using( var module = new TestModule() ) {
				module.Api.PutInfoByPatientID( "VP-0001" );
				module.Api.PutInfoByPatientID( "VP-0002" );
				// Deleting one identification leaves the patient's other identification in place.
				module.Api.DeleteInfoByPatientID( "VP-0001" );
				int[] ids;
				module.Api.GetPatientIDsByInfo( "VP-0001", out ids );
				Assert.Empty( ids );
				module.Api.GetPatientIDsByInfo( "XX-*", out ids );
				Assert.Empty( ids );
				module.Api.GetPatientIDsByInfo( "VP-0002", out ids );
				Assert.Equal( new[] { module.PatientId }, ids );
			}
		}

		[Fact]
		public void PatientSetupsOfTheModuleAndOfTheCompanysModules() {
			using( var module = new TestModule() ) {
				const int sister = ( 48 << 16 ) + 26, stranger = ( 49 << 16 ) + 25;
				// Setups are stored for whichever patient is selected at the time, so byte 4
				// belongs to the second patient and is not returned below.
				NoahScreens.StorePatientSetup( TestModule.ModuleId, new byte[] { 1 } );
				NoahScreens.StorePatientSetup( sister, new byte[] { 2 } );
				NoahScreens.StorePatientSetup( stranger, new byte[] { 3 } );
				NoahScreens.SelectPatient( NoahScreens.CreatePatient( "John", "Roe", new DateTime( 1960, 2, 2 ) ) );
				NoahScreens.StorePatientSetup( TestModule.ModuleId, new byte[] { 4 } );
				NoahScreens.SelectPatient( module.PatientId );

				Assert.Equal( new[] { TestModule.ModuleId }, module.Api.GetPatientsSetupEx().Select( s => s.ModuleId ) );
				Assert.Equal( new byte[] { 1 }, module.Api.GetPatientsSetupEx().Single().Setup );
				// The company's modules are those of manufacturer 48, so the sister is included
				// and manufacturer 49's module is left out.
				Assert.Equal( new[] { TestModule.ModuleId, sister }, module.Api.GetPatientSetupForCompanyModulesEx().Select( s => s.ModuleId ) );
				Assert.Equal( new[] { module.PatientId, module.PatientId }, module.Api.GetPatientSetupForCompanyModulesEx().Select( s => s.PatientId ) );
#pragma warning disable 612
				Assert.Equal( new byte[] { 1 }, module.Api.GetPatientsSetup().Single().Setup );
				Assert.Equal( new[] { TestModule.ModuleId, sister }, module.Api.GetPatientSetupForCompanyModules().Select( s => s.ModuleId ) );
#pragma warning restore 612
			}
		}

		[Fact]
		public void ModuleStoresAndReadsManufacturerSetups() {
			using( var module = new TestModule() ) {
				module.Api.PutManufacturerSetup( new[] { new ManufacturerSetup( 48, "PACS", new byte[] { 1, 2 } ), new ManufacturerSetup( 48, "Colors", new byte[] { 3 } ) } );
				// Keys come back in the order the setups were stored.
				Assert.Equal( new[] { "PACS", "Colors" }, module.Api.GetManufacturerSetupKeys( 48 ) );
				ManufacturerSetup pacs = module.Api.GetManufacturerSetup( 48, new[] { "PACS" } ).Single();
				Assert.Equal( new object[] { 48, "PACS", new byte[] { 1, 2 } }, new object[] { pacs.ManufacturerID, pacs.Key, pacs.Data } );
			}
		}

		[Fact]
		public void TooLargeManufacturerSetupIsRefused() {
			using( var module = new TestModule() ) {
				int limit = Privevex.Noah.Modules.ModuleAPI.GetNoahProperties().MaxManufacturerBlobSize.Value;
				// One blob one byte over the limit is enough to make the whole batch fail.
				var setups = new[] { new ManufacturerSetup( 48, "Small", new byte[ 1 ] ), new ManufacturerSetup( 48, "Large", new byte[ limit + 1 ] ) };
				Assert.Throws<ArgumentException>( () => module.Api.PutManufacturerSetup( setups ) );
				// The small setup is not stored either, so a refused batch leaves nothing behind.
				Assert.Empty( module.Api.GetManufacturerSetupKeys( 48 ) );
			}
		}
	}
}
