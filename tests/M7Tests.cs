using System;
using System.Linq;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Xunit;

namespace Tests {
	public class M7Tests {
		const int OtherModule = ( 48 << 16 ) + 26;

		/// <summary>The module started again, finding the unbound actions Noah holds now.</summary>
		static Privevex.Noah.Modules.ModuleAPI Restart( TestModule module ) {
			// The earlier connection is disposed before connecting again. The returned connection
			// is the caller's to dispose.
			module.Api.Dispose();
			var api = new Privevex.Noah.Modules.ModuleAPI();
			api.Connect( TestModule.ModuleId, module );
			return api;
		}

		static UnboundAction NewAction( string description ) {
			var action = new UnboundAction { Description = description, DataType = new DataType( 129, 100, 0 ) };
			action.SetPublicData( new byte[] { 1, 2 } );
			return action;
		}

		[Fact]
		public void ModuleAddsEditsAndRemovesUnboundActions() {
			using( var module = new TestModule() ) {
				UnboundActions actions = module.Api.UnboundActionCollection;
				actions.Add( NewAction( "Fitted" ) );
				UnboundAction added = actions.Single();
				// Initials come from the current user, the code reads back as a short, and the
				// public data bytes 1, 2 read as "01-02".
				Assert.Equal( new object[] { "Fitted", "AS", TestModule.ModuleId, (short)129, "01-02" },
					new object[] { added.Description, added.UserInitials, added.ModuleId, added.DataType.Code, BitConverter.ToString( added.GetPublicData() ) } );

				UnboundAction changed = added.Copy();
				changed.Description = "Refitted";
				changed.Hidden = true;
				added.Update( changed );
				// The range from midnight today to now includes the action just added.
				Assert.Equal( new[] { true }, module.Api.UnboundActions( DateTime.Today, DateTime.Now ).Select( a => a.Hidden ) );
				Assert.Equal( "Refitted", NoahService.Read( db => db.UnboundActions.Single().Description ) );
				// One update archived one version, the original "Fitted".
				Assert.Equal( 1, added.GetArchivedActionsCount() );
				Assert.Equal( new[] { "Fitted" }, added.GetArchivedActions().Select( a => a.Description ) );

				actions.Remove( added.Id );
				Assert.Empty( actions );
				using( var api = Restart( module ) ) {
					Assert.Empty( api.UnboundActionCollection );
				}
			}
		}

		[Fact]
		public void RangeIncludesItsEnds() {
			using( var module = new TestModule() ) {
				DateTime day = DateTime.Today.AddDays( -10 );
				foreach( int hour in new[] { 8, 9, 10, 11 } )
					NoahScreens.AddUnboundAction( TestModule.ModuleId, "At " + hour, 129, 100, day.AddHours( hour ) );
				using( var api = Restart( module ) ) {
					// Both ends are included: 9:00 and 10:00 are returned, 8:00 and 11:00 are not.
					Assert.Equal( new[] { "At 9", "At 10" }, api.UnboundActions( day.AddHours( 9 ), day.AddHours( 10 ) ).Select( a => a.Description ) );
				}
			}
		}

		[Fact]
		public void AnotherModulesUnboundActionIsNeitherRemovedNorEdited() {
			using( var module = new TestModule() ) {
				// Added before the restart, so the new connection finds it.
				int id = NoahScreens.AddUnboundAction( OtherModule, "Other", 129, 100, DateTime.Now );
				using( var api = Restart( module ) ) {
					UnboundAction other = api.UnboundActionCollection.Single();
					Assert.Throws<InvalidOperationException>( () => api.UnboundActionCollection.Remove( id ) );
					Assert.Throws<InvalidOperationException>( () => api.UnboundActionCollection.RemoveAt( 0 ) );
					Assert.Throws<InvalidOperationException>( () => other.Description = "Mine" );
					Assert.Equal( "Other", NoahService.Read( db => db.UnboundActions.Single( a => a.Id == id ).Description ) );
				}
				// The refused removal leaves the action unremoved in Noah.
				Assert.False( NoahService.Read( db => db.UnboundActions.Single( a => a.Id == id ).Removed ) );
			}
		}

		[Fact]
		public void AddingWithoutCurrentUserIsRefused() {
			using( var module = new TestModule() ) {
				NoahScreens.SelectUser( 0 );
				Assert.Throws<InvalidOperationException>( () => module.Api.UnboundActionCollection.Add( NewAction( "Fitted" ) ) );
				Assert.Empty( NoahService.Read( db => db.UnboundActions ) );
			}
		}

		[Fact]
		public void FailedUpdateLeavesTheOldValues() {
			using( var module = new TestModule() ) {
				module.Api.UnboundActionCollection.Add( NewAction( "Fitted" ) );
				UnboundAction action = module.Api.UnboundActionCollection.Single();
				UnboundAction changed = action.Copy();
				changed.Description = "Refitted";
				changed.DataType = new DataType( 129, 100, 7 );
				module.Api.UnboundActionCollection.Remove( action.Id );
				// The action was removed before the update, so the update fails. Neither the new
				// description nor FormatExt 7 reach the local action.
				Assert.Throws<InvalidOperationException>( () => action.Update( changed ) );
				Assert.Equal( "Fitted", action.Description );
				Assert.Equal( 0, action.DataType.FormatExt );
			}
		}
	}
}
