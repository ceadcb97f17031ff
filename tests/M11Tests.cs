using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Xunit;

namespace Tests {
	public class M11Tests {
		/// <summary>
		/// 48 &lt;&lt; 16 plus 26 is 3,145,754, the same module 48/26 that M10Tests registers.
		/// </summary>
		const int OtherModuleId = ( 48 << 16 ) + 26;

		/// <summary>The notifications a module hears, as they come on the publisher's thread.</summary>
		class Heard {
			readonly List<NotifyEventArgs> list = new List<NotifyEventArgs>();

			public Heard( Privevex.Noah.Modules.ModuleAPI api ) {
				// The handler runs on the publisher's thread, so adding to the list and pulsing
				// both happen under the lock that WaitFor waits on.
				api.EventPublisher.Notify += ( sender, e ) => { lock( list ) { list.Add( (NotifyEventArgs)e ); Monitor.PulseAll( list ); } };
			}

			public List<NotifyEventArgs> WaitFor( int count ) {
				lock( list ) {
					// Monitor.Wait returns false after 5 s without a pulse, which ends the loop.
					// The partial list then fails the assertion instead of hanging. Each pulse
					// restarts the 5 s wait.
					while( list.Count < count && Monitor.Wait( list, 5000 ) ) {
					}
					// A copy is returned, so notifications arriving later cannot change the list
					// the caller asserts on.
					return list.ToList();
				}
			}
		}

		[Fact]
		public void ActionAddedByAnotherClientReachesNotifyAndSession() {
			using( var module = new TestModule() ) {
				Session before = module.Api.CurrentSession;
				// This subscriber throws and is registered before Heard. The test still expects
				// Heard to get both notifications, so one failing subscriber must not stop the
				// later ones.
				module.Api.EventPublisher.Notify += ( sender, e ) => { throw new InvalidOperationException( "a failing subscriber" ); };
				var heard = new Heard( module.Api );

				// No session exists today, so the other client's action first opens one:
				// SessionAdded, then ActionAdded.
				int actionId = NoahScreens.AddAction( OtherModuleId, "Audiogram" );

				List<NotifyEventArgs> notes = heard.WaitFor( 2 );
				Assert.Equal( new[] { NotificationType.SessionAdded, NotificationType.ActionAdded }, notes.Select( n => n.Notification ).ToArray() );
				Assert.Equal( actionId, notes[1].ActionId );
				Session session = module.Api.CurrentSession;
				Assert.Equal( notes[1].SessionId, session.Id );
				Assert.Equal( "Audiogram", session.Actions.Single( a => a.Id == actionId ).Description );
			}
		}

		[Fact]
		public void EventKindsMapToNotifications() {
			// Keys give the raise order and Values the expected order, both read as listed here.
			// Several kinds share one notification, such as 16 to 18 and 23 to 25.
			var mapped = new Dictionary<int, NotificationType> {
				{ 2, NotificationType.ActionAdded }, { 3, NotificationType.ActionsAdded }, { 4, NotificationType.ActionUpdated },
				{ 5, NotificationType.ActionRemoved }, { 6, NotificationType.ActionRestored }, { 7, NotificationType.ActionPurged },
				{ 10, NotificationType.SessionAdded }, { 11, NotificationType.SessionRemoved }, { 12, NotificationType.UnboundActionAdded },
				{ 13, NotificationType.UnboundActionUpdated }, { 14, NotificationType.UnboundActionRemoved }, { 15, NotificationType.UnboundActionRestored },
				{ 16, NotificationType.UnboundActionRemoved }, { 17, NotificationType.UnboundActionUpdated }, { 18, NotificationType.UnboundActionUpdated },
				{ 20, NotificationType.LanguageChanged }, { 21, NotificationType.RegionChanged }, { 22, NotificationType.UserChanged },
				{ 23, NotificationType.UserUpdated }, { 24, NotificationType.UserUpdated }, { 25, NotificationType.UserUpdated },
				{ 26, NotificationType.PatientChanged }, { 27, NotificationType.PatientUpdated }, { 36, NotificationType.SafeToClose },
				{ 46, NotificationType.ModuleDisconnect }, { 52, NotificationType.MustDisconnect }, { 53, NotificationType.CanSwitchPatientCanceled },
				{ 54, NotificationType.StateReestablished }, { 55, NotificationType.PatientUpdated }, { 56, NotificationType.PatientUpdated },
				{ 57, NotificationType.ResumeSuspendStartRecover }, { 58, NotificationType.ResumeSuspendEndRecover }, { 61, NotificationType.ManufacturerSetupChanged }
			};
			using( var module = new TestModule() ) {
				// The unbound-action kinds act on an unbound action the module holds.
				int unboundId = NoahScreens.AddUnboundAction( OtherModuleId, "Note" );
				var heard = new Heard( module.Api );

				// Kind 8 is raised between the first six kinds but has no entry in the map.
				// Thirty-four kinds are raised, 33 notifications are awaited, and the list must
				// match exactly, so kind 8 must produce none.
				foreach( int kind in mapped.Keys.Take( 6 ).Concat( new[] { 8 } ).Concat( mapped.Keys.Skip( 6 ) ) ) {
					NoahService.Raise( 0, (NCEventType)kind, 0, 48, unboundId );
				}

				List<NotifyEventArgs> notes = heard.WaitFor( mapped.Count );
				Assert.Equal( mapped.Values.ToArray(), notes.Select( n => n.Notification ).ToArray() );
				// The 48 passed to Raise comes back as every notification's ManufacturerId.
				Assert.All( notes, n => Assert.Equal( 48, n.ManufacturerId ) );
			}
		}

		[Fact]
		public void ActionEditedOrRemovedInNoahFollowsInTheLocalSession() {
			using( var module = new TestModule() ) {
				int removed = NoahScreens.AddAction( OtherModuleId, "Audiogram" );
				int referring = NoahScreens.AddAction( OtherModuleId, "Fitting", removed );
				Session session = module.Api.CurrentSession;
				TestModule.AnnounceEmptySession( DateTime.Now.AddDays( -1 ) );
				Assert.Equal( "Fitting", session.Actions.Single( a => a.Id == referring ).Description );
				var heard = new Heard( module.Api );

				NoahScreens.DescribeAction( referring, "Refitted" );
				Assert.Equal( NotificationType.ActionUpdated, heard.WaitFor( 1 ).Single().Notification );
				Assert.Equal( "Refitted", session.Actions.Single( a => a.Id == referring ).Description );

				NoahScreens.RemoveAction( removed, false );

				// The count includes the earlier update notification, so the last one is the
				// removal.
				Assert.Equal( NotificationType.ActionRemoved, heard.WaitFor( 2 ).Last().Notification );
				Assert.Equal( new[] { referring }, session.Actions.Select( a => a.Id ) );
				// Removing the referenced action leaves the referring one with null references,
				// not an empty array.
				Assert.Null( session.Actions.Single().ReferencedActions );
			}
		}

		[Fact]
		public void UnboundActionsAddedOrRemovedInNoahFollowInTheCollection() {
			using( var module = new TestModule() ) {
				int removed = NoahScreens.AddUnboundAction( OtherModuleId, "Note" );
				int referring = NoahScreens.AddUnboundAction( OtherModuleId, "Fitting", removed );

				Assert.Equal( "Note", module.Api.UnboundActionCollection.Single( a => a.Id == removed ).Description );

				NoahScreens.RemoveAction( removed, true );

				// Nothing is awaited here: the collection must already follow when RemoveAction
				// returns.
				Assert.Equal( new[] { referring }, module.Api.UnboundActionCollection.Select( a => a.Id ).ToArray() );
				Assert.Null( module.Api.UnboundActionCollection.Single().ReferencedActions );
			}
		}
	}
}
