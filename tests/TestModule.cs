using System;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;

namespace Tests {
	/// <summary>A module as Noah starts one: registered, with a current patient and user.</summary>
	class TestModule : ICallbackHandler, IDisposable {
		public const int ModuleId = (48 << 16) + 25;
		public readonly Privevex.Noah.Modules.ModuleAPI Api = new Privevex.Noah.Modules.ModuleAPI();
		public bool SwitchAnswer = true, DisconnectAnswer = true;
		public int PatientId, UserId;

		public static void Register( int manufacturerId, int moduleId ) {
			using( var registration = new Registration() ) {
				registration.RegisterModule( new RegistrationData { ModuleName = "Module " + moduleId, Version = "1", ManufacturerId = manufacturerId, ManufacturerModuleId = moduleId, ExePath = "module.exe" } );
			}
		}

		/// <summary>A fresh Noah with this module registered, a patient and a user current, and the
		/// module connected.</summary>
		public TestModule() {
			TestNoah.Fresh();
			Register( 48, 25 );
			PatientId = NoahScreens.CreatePatient( "Jane", "Doe", new DateTime( 1950, 1, 1 ) );
			UserId = NoahScreens.CreateUser( "Ann Smith", "AS" );
			NoahScreens.SelectPatient( PatientId );
			NoahScreens.SelectUser( UserId );
			Api.Connect( ModuleId, this );
		}

		/// <summary>Noah announces a new session of the current patient that holds no actions yet.</summary>
		public static void AnnounceEmptySession( DateTime createDate ) {
			var session = new SessionRecord { CreateDate = createDate };
			NoahService.Change( db => { session.Id = db.NextId(); session.PatientId = db.CurrentPatientId; db.Sessions.Add( session ); } );
			NoahService.Raise( 0, NCEventType.NewSession, session.Id, 0 );
		}

		public bool CanSwitchPatient() { return SwitchAnswer; }

		public bool AcceptToDisconnect() { return DisconnectAnswer; }

		public void Dispose() {
			Api.Dispose();
		}
	}
}
