using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Action = Privevex.Noah.Modules.Action;
using Xunit;

namespace Tests {
	/// <summary>Issue 7: the connected module edits, removes, copies, converts and filters actions (M6).</summary>
	public class M6Tests : IDisposable {
		const int OtherModule = 7;
		readonly TestModule module = new TestModule();

		public void Dispose() {
			module.Dispose();
		}

		Actions Today {
			get { return module.Api.CurrentSession.Actions; }
		}

		Action Add( string description ) {
			int id = Today.Add( M3M5Tests.NewAction( description ) );
			// The action is read back from the session, so callers edit the session's object
			// rather than the one passed to Add.
			return module.Api.CurrentSession.Actions.Single( a => a.Id == id );
		}

		static ActionRecord Stored( int actionId ) {
			return NoahService.Read( db => db.Actions.Single( a => a.Id == actionId ) );
		}

		[Fact]
		public void EditsItsActionInNoah() {
			// Format 101 must be known to Noah before an action may take it. The unknown 99/1 is
			// refused below.
			NoahScreens.AddDataType( 129, 101 );
			Action action = Add( "Fitted" );
			var group = new DateTime( 2026, 1, 2 );
			// Each setter writes to Noah at once; nothing else is called before reading the stored
			// record.
			action.Description = "Refitted";
			action.DeviceType = 3;
			action.Hidden = true;
			action.ActionGroup = group;
			action.DataType = new DataType( 129, 101, 0 );
			action.SetPublicData( Encoding.UTF8.GetBytes( "<new/>" ) );
			action.SetPrivateData( new byte[] { 9 } );

			ActionRecord stored = Stored( action.Id );
			Assert.Equal( "Refitted 3 True 101", stored.Description + " " + stored.DeviceType + " " + stored.Hidden + " " + stored.DataFmtStd );
			Assert.Equal( group, stored.ActionGroup );
			Assert.Equal( "<new/>", Encoding.UTF8.GetString( stored.PublicData ) );
			Assert.Equal( new byte[] { 9 }, stored.PrivateData );
			// The modification date Noah stores is copied back onto the action.
			Assert.Equal( stored.LastModifiedDate, action.LastModifiedDate );

			action.Update( new Action { Description = "Checked", Hidden = false } );
			stored = Stored( action.Id );
			Assert.Equal( "Checked False", stored.Description + " " + stored.Hidden );
			Assert.Equal( "Checked", action.Description );
			Action second = Add( "Second" );
			second.Update( new Action { DataType = new DataType( 129, 101, 0 ) } );
			Assert.Equal( 101, Stored( second.Id ).DataFmtStd );
		}

		[Fact]
		public void EditingAnotherModulesOrAnOldActionIsRefused() {
			int others = NoahScreens.StoreAction( OtherModule, DateTime.Now, "Other's", null );
			int old = NoahScreens.StoreAction( TestModule.ModuleId, DateTime.Now.AddDays( -1 ), "Old", null );
			// With editing of old actions off, yesterday's own action becomes read-only.
			NoahScreens.SetEditOldActions( false );
			Action[] actions = module.Api.CurrentPatient.Sessions.SelectMany( s => s.Actions ).ToArray();
			Assert.False( module.Api.EditOldActionsAllowed );

			Assert.Throws<InvalidOperationException>( () => actions.Single( a => a.Id == others ).Description = "Mine" );
			NoahScreens.AddDataType( 129, 101 );
			var changes = new Action { DataType = new DataType( 129, 101, 0 ) };
			Assert.Throws<InvalidOperationException>( () => actions.Single( a => a.Id == others ).Update( changes ) );
			// The refused update leaves the stored format at 100.
			Assert.Equal( 100, Stored( others ).DataFmtStd );
			Assert.Throws<InvalidOperationException>( () => actions.Single( a => a.Id == old ).Description = "Changed" );
			Assert.Equal( "Other's Old", Stored( others ).Description + " " + Stored( old ).Description );
			// Even an action not in Noah refuses a data type Noah does not know.
			Assert.Throws<InvalidOperationException>( () => new Action().DataType = new DataType( 99, 1, 0 ) );
		}

		[Fact]
		public void AnAliasMayEditTheActionsOfTheModuleItReplaces() {
			using( var registration = new Registration() ) {
				// Registering 48/25 with an alias for module 7 lets it edit module 7's actions.
				// Today's only action is module 7's.
				registration.RegisterModule( new RegistrationData { ModuleName = "Module 25", Version = "2", ManufacturerId = 48, ManufacturerModuleId = 25, ExePath = "module.exe",
					ModuleAlias = new List<Registration.ModuleAlias> { new Registration.ModuleAlias { ManufacturerId = 0, ModuleId = OtherModule } } } );
			}
			int others = NoahScreens.StoreAction( OtherModule, DateTime.Now, "Other's", null );
			Today.Single().Description = "Replaced";
			Assert.Equal( "Replaced", Stored( others ).Description );
		}

		[Fact]
		public void AnUpdateArchivesTheEarlierVersion() {
			Action action = Add( "First" );
			action.Description = "Second";
			action.Description = "Third";

			// Every setter call stores an update and archives the version before it. Two edits
			// give two archived versions, oldest first, with the action's id.
			Assert.Equal( 2, action.GetArchivedActionsCount() );
			Action[] archived = action.GetArchivedActions().ToArray();
			Assert.Equal( new[] { "First", "Second" }, archived.Select( a => a.Description ) );
			Assert.Equal( action.Id, archived[0].Id );
			// Archived versions are read-only.
			Assert.Throws<InvalidOperationException>( () => archived[0].Description = "Back" );
		}

		[Fact]
		public void RemovesItsActions() {
			int others = NoahScreens.StoreAction( OtherModule, DateTime.Now, "Other's", null );
			Action first = Add( "First" );
			Action second = Add( "Second" );

			// Today holds the other module's action at 0, then First, then Second, so index 1
			// removes First.
			Today.RemoveAt( 1 );
			Today.Remove( second.Id );
			Assert.True( Stored( first.Id ).Removed && Stored( second.Id ).Removed );
			Assert.Equal( new[] { others }, Today.Select( a => a.Id ) );
			// ActionCollection lists only this module's actions, so it is empty once both are
			// removed.
			Assert.Empty( module.Api.ActionCollection );

			// Only the other module's action is left at index 0, and removing it is refused.
			var error = Assert.Throws<InvalidOperationException>( () => Today.RemoveAt( 0 ) );
			Assert.Contains( "cannot remove", error.Message );
		}

		[Fact]
		public void RemovingAReferencedActionIsRefused() {
			Action measured = Add( "Measured" );
			TestModule.AnnounceEmptySession( DateTime.Now.AddDays( -1 ) );
			Action fitted = Add( "Fitted" );
			// Once Fitted refers to Measured, Measured can be neither removed nor edited.
			fitted.ReferencedActions = new[] { measured.Id };
			Assert.Equal( new[] { measured.Id }, Stored( fitted.Id ).ReferencedActionIds );

			Assert.Throws<InvalidOperationException>( () => Today.Remove( measured.Id ) );
			Assert.Throws<InvalidOperationException>( () => measured.Description = "Remeasured" );
			Assert.False( Stored( measured.Id ).Removed );
		}

		[Fact]
		public void CopiesConvertsAndValidates() {
			Action action = Add( "Fitted" );
			Action copy = action.Copy();
			Assert.Equal( action.Id + " Fitted <d>Fitted</d>", copy.Id + " " + copy.Description + " " + Encoding.UTF8.GetString( copy.GetPublicData() ) );
			copy.Description = "Copied";
			Assert.Equal( "Fitted", Stored( action.Id ).Description );
			action.Update( copy );
			Assert.Equal( "Copied", Stored( action.Id ).Description );

			// Without a registered converter from 129/100 to 101, ConvertData returns null.
			Assert.Null( action.ConvertData( 101 ) );
			using( var registration = new Registration() ) {
				registration.RegisterActionConverter( "converter.dll", 129, 100, 101, false );
			}
			// Conversion returns a new action in format 101. Both the stored action and this one
			// keep format 100.
			Action converted = action.ConvertData( 101 );
			Assert.Equal( "101 <d>Fitted</d>", converted.DataType.Format + " " + Encoding.UTF8.GetString( converted.GetPublicData() ) );
			Assert.Equal( 100, Stored( action.Id ).DataFmtStd );
			Assert.Equal( 100, action.DataType.Format );

			action.ValidateData();
			// The unclosed "<d>" fails validation, while "<d>Fitted</d>" passed above.
			action.SetPublicData( Encoding.UTF8.GetBytes( "<d>" ) );
			Assert.Throws<FormatException>( () => action.ValidateData() );
			Action audiogram = Add( "Audiogram" );
			audiogram.DataType = new DataType( 1, 500, 0 );
			audiogram.ValidateData();
		}

		[Fact]
		public void TheFilterHidesAndShows() {
			NoahScreens.AddDataType( 129, 101 );
			NoahScreens.StoreAction( OtherModule, DateTime.Now, "Other's", null );
			Action mine = Add( "Mine" );
			Sessions sessions = module.Api.CurrentPatient.Sessions;

			sessions.Filter = new SessionFilter { Module = mine.Module };
			Assert.Equal( new[] { "Mine" }, Today.Select( a => a.Description ) );
			var byType = new SessionFilter { DataTypes = new DataTypes() };
			byType.DataTypes.Add( new DataType( 129, 101, 0 ) );
			// A copy is set, so byType can later be set on its own in the loop below.
			sessions.Filter = byType.Copy();
			Assert.Empty( Today );
			sessions.Filter = null;
			Assert.Equal( 2, Today.Count );

			foreach( SessionFilter filter in new[] { byType, new SessionFilter { Module = mine.Module } } ) {
				sessions.Filter = filter;
				Assert.Equal( filter == byType ? 0 : 1, Today.Count );
				// The sessions use the filter object itself, so resetting it shows everything
				// again at once.
				filter.Reset();
				Assert.Equal( 2, Today.Count );
			}
			// A reset filter given a module again filters by module alone: only "Mine".
			byType.Module = mine.Module;
			sessions.Filter = byType;
			Assert.Equal( new[] { "Mine" }, Today.Select( a => a.Description ) );
		}

		[Fact]
		public void RemovingByIndexUnderAFilterRemovesTheShownAction() {
			int others = NoahScreens.StoreAction( OtherModule, DateTime.Now, "Other's", null );
			Action mine = Add( "Mine" );
			module.Api.CurrentPatient.Sessions.Filter = new SessionFilter { Module = mine.Module };

			// Under the filter, index 0 is the module's own action, not the other module's action
			// that sits at 0 unfiltered.
			Today.RemoveAt( 0 );
			Assert.True( Stored( mine.Id ).Removed );
			module.Api.CurrentPatient.Sessions.Filter = null;
			Assert.Equal( new[] { others }, Today.Select( a => a.Id ) );
		}
	}
}
