using System;
using System.Linq;
using System.Text;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Action = Privevex.Noah.Modules.Action;
using Xunit;

namespace Tests {
	/// <summary>Issue 6: the connected module reads its patient, user and sessions (M3, M4) and adds actions (M5).</summary>
	public class M3M5Tests : IDisposable {
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own connected module,
		/// disposed through Dispose.
		/// </summary>
		readonly TestModule module = new TestModule();

		public void Dispose() {
			module.Dispose();
		}

		internal static Action NewAction( string description ) {
			// Public data wraps the description in <d>…</d>, which later tests compare byte for
			// byte.
			var action = new Action { Description = description, DataType = new DataType( 129, 100, 0 ) };
			action.SetPublicData( Encoding.UTF8.GetBytes( "<d>" + description + "</d>" ) );
			return action;
		}

		static ActionRecord Stored( int actionId ) {
			return NoahService.Read( db => db.Actions.Single( a => a.Id == actionId ) );
		}

		static int SessionOf( int actionId ) {
			return Stored( actionId ).SessionId;
		}

		[Fact]
		public void ReadsPatientUserAndTheirSetups() {
			Patient patient = module.Api.CurrentPatient;
			User user = module.Api.CurrentUser;
			Assert.Equal( module.PatientId, patient.Id );
			Assert.Equal( "Jane Doe 1950-01-01", patient.FirstName + " " + patient.LastName + " " + patient.BirthDate.ToString( "yyyy-MM-dd" ) );
			Assert.Equal( "Ann Smith AS", user.Name + " " + user.Initials );
			Assert.True( module.Api.EditOldActionsAllowed );
			Assert.False( module.Api.eTONAInstalled );

			Assert.Null( patient.GetSetupData() );
			Assert.Null( user.GetSetupData() );
			patient.SetSetupData( new byte[] { 1, 2 } );
			user.SetSetupData( new byte[] { 3 } );
			Assert.Equal( new byte[] { 1, 2 }, NoahService.Read( db => db.PatientSetups.Single( s => s.OwnerId == module.PatientId && s.ModuleId == TestModule.ModuleId ).Setup ) );
			Assert.Equal( new byte[] { 3 }, NoahService.Read( db => db.UserSetups.Single( s => s.OwnerId == module.UserId && s.ModuleId == TestModule.ModuleId ).Setup ) );
		}

		[Fact]
		public void SetupsLargerThanNoahAllowsAreRefused() {
			// UserSetupSize is raised to twice the client limit, yet limit + 1 bytes are still
			// refused. The client setup limit bounds user setups even when the user limit allows
			// more.
			int limit = (int)NoahService.Read( db => db.Properties.DatabaseBlobs.ClientSetupSize );
			NoahService.Change( db => db.Properties.DatabaseBlobs.UserSetupSize = limit * 2 );
			var error = Assert.Throws<ArgumentException>( () => module.Api.CurrentUser.SetSetupData( new byte[limit + 1] ) );
			Assert.Contains( "setup", error.Message );
			Assert.Throws<ArgumentException>( () => module.Api.CurrentPatient.SetSetupData( new byte[limit + 1] ) );
			// Refused setups leave nothing stored, for users or patients.
			Assert.Empty( NoahService.Read( db => db.UserSetups.Concat( db.PatientSetups ).ToList() ) );
		}

		[Fact]
		public void ReadsSessionsAndActionsFromNoah() {
			int old = NoahScreens.StoreAction( TestModule.ModuleId, DateTime.Now.AddDays( -3 ), "Old fit", Encoding.UTF8.GetBytes( "<old/>" ) );
			int today = NoahScreens.StoreAction( 7, DateTime.Now, "Other's", null );

			Session[] sessions = module.Api.CurrentPatient.Sessions.ToArray();
			// Sessions come oldest first: the one three days back, then today's.
			Assert.Equal( new[] { SessionOf( old ), SessionOf( today ) }, sessions.Select( s => s.Id ) );
			Assert.Equal( DateTime.Now.AddDays( -3 ).Date, sessions[0].CreateDate.Date );
			Action action = sessions[0].Actions.Single();
			Assert.Equal( old, action.Id );
			Assert.Equal( "Old fit AS 129/100", action.Description + " " + action.UserInitials + " " + action.DataType.Code + "/" + action.DataType.Format );
			Assert.Equal( "<old/>", Encoding.UTF8.GetString( action.GetPublicData() ) );
			Assert.Equal( TestModule.ModuleId, action.ModuleId );
			// The current session is the same object as the last entry of the patient's sessions,
			// not a separate copy.
			Assert.Same( sessions[1], module.Api.CurrentSession );
			// ActionCollection holds only this module's actions; module 7's action from today is
			// left out.
			Assert.Equal( new[] { old }, module.Api.ActionCollection.Select( a => a.Id ) );
		}

		[Fact]
		public void TheCurrentSessionIsTodays() {
			NoahScreens.StoreAction( 7, DateTime.Now.AddDays( -1 ), "Yesterday", null );
			int today = NoahScreens.StoreAction( 7, DateTime.Now, "Today", null );
			// A session dated tomorrow does not become current. Only today's does.
			NoahScreens.StoreAction( 7, DateTime.Now.AddDays( 1 ), "Booked", null );
			Assert.Equal( SessionOf( today ), module.Api.CurrentSession.Id );
		}

		[Fact]
		public void AddsAnActionToTodaysSession() {
			int id = module.Api.CurrentSession.Actions.Add( NewAction( "Fitted" ) );

			ActionRecord stored = Stored( id );
			Assert.Equal( "Fitted AS", stored.Description + " " + stored.UserInitials );
			Assert.Equal( TestModule.ModuleId, stored.ModuleId );
			Assert.Equal( "<d>Fitted</d>", Encoding.UTF8.GetString( stored.PublicData ) );
			Session session = module.Api.CurrentSession;
			Assert.Equal( stored.SessionId, session.Id );
			Assert.Equal( id, session.Actions.Single().Id );
			// The first add today opens the session, and the patient then holds exactly that one
			// session object.
			Assert.Same( session, module.Api.CurrentPatient.Sessions.Single() );
		}

		[Fact]
		public void ABatchKeepsItsOrderAndIds() {
			Actions actions = module.Api.CurrentSession.Actions;
			actions.Add( new[] { NewAction( "First" ), NewAction( "Second" ), NewAction( "Third" ) } );

			// Noah stores the batch in the order given, and the session lists the same ids in the
			// same order.
			ActionRecord[] stored = NoahService.Read( db => db.Actions.ToArray() );
			Assert.Equal( new[] { "First", "Second", "Third" }, stored.Select( a => a.Description ) );
			Assert.All( stored, a => Assert.Equal( TestModule.ModuleId, a.ModuleId ) );
			Assert.Equal( stored.Select( a => a.Id ), module.Api.CurrentSession.Actions.Select( a => a.Id ) );
			Assert.Equal( new[] { "First", "Second", "Third" }, module.Api.CurrentSession.Actions.Select( a => a.Description ) );
		}

		[Fact]
		public void ANewDayOpensANewSession() {
			Patient patient = module.Api.CurrentPatient;
			patient.CurrentSession.Actions.Add( NewAction( "Today" ) );
			DateTime earlier = DateTime.Now.AddDays( -2 );
			// An action dated two days back opens a session of its own for that day, sorted before
			// today's.
			patient.AddNonCurrentAction( earlier, NewAction( "Earlier" ) );

			Session[] sessions = patient.Sessions.ToArray();
			Assert.Equal( 2, sessions.Length );
			Assert.Equal( earlier.Date, sessions[0].CreateDate.Date );
			Assert.Equal( "Earlier", sessions[0].Actions.Single().Description );
			Assert.Equal( sessions[0].Id, SessionOf( sessions[0].Actions.Single().Id ) );
			Assert.Same( sessions[1], patient.CurrentSession );

			// A second action on the same day joins the existing session instead of opening
			// another.
			patient.AddNonCurrentAction( earlier, NewAction( "Earlier too" ) );
			Assert.Equal( new[] { "Earlier", "Earlier too" }, patient.Sessions.First().Actions.Select( a => a.Description ) );

			// Another module opens a session of an earlier day; Noah's event adds it, today's stays current.
			int other = NoahScreens.StoreAction( 7, earlier.AddDays( -1 ), "Other's", null );
			// earlier.AddDays(-1) is three days back, so this session sorts first.
			patient.AddNonCurrentAction( earlier.AddDays( -1 ), NewAction( "Beside it" ) );
			Assert.Equal( SessionOf( other ), patient.Sessions.First().Id );
			Assert.Equal( new[] { "Other's", "Beside it" }, patient.Sessions.First().Actions.Select( a => a.Description ) );
			Assert.Same( sessions[1], patient.CurrentSession );
		}

		[Fact]
		public void AddingWithoutACurrentUserIsRefused() {
			Patient patient = module.Api.CurrentPatient;
			// User 0 leaves Noah without a current user.
			NoahScreens.SelectUser( 0 );
			var error = Assert.Throws<InvalidOperationException>( () => patient.CurrentSession.Actions.Add( NewAction( "Fitted" ) ) );
			Assert.Contains( "user", error.Message );
			error = Assert.Throws<InvalidOperationException>( () => patient.AddNonCurrentAction( DateTime.Now.AddDays( -1 ), NewAction( "Fitted" ) ) );
			Assert.Contains( "user", error.Message );
			// Both refusals leave nothing stored.
			Assert.Empty( NoahService.Read( db => db.Actions ) );
		}

		[Fact]
		public void AnActionsDataIsReadFromNoahOnce() {
			NoahScreens.StoreAction( TestModule.ModuleId, DateTime.Now, "Fit", Encoding.UTF8.GetBytes( "<one/>" ) );
			Action action = module.Api.CurrentSession.Actions.Single();
			Assert.Equal( "<one/>", Encoding.UTF8.GetString( action.GetPublicData() ) );

			// The stored data changes in Noah's database, unannounced; the module's action keeps what
			// it read.
			NoahService.Change( db => db.Actions.Single().PublicData = Encoding.UTF8.GetBytes( "<two/>" ) );
			Assert.Equal( "<one/>", Encoding.UTF8.GetString( action.GetPublicData() ) );
			// A fresh read through ActionCollection sees the changed data.
			Assert.Equal( "<two/>", Encoding.UTF8.GetString( module.Api.ActionCollection.Single().GetPublicData() ) );
		}
	}
}
