using GenericAudion16;
using Xunit;

namespace Tests {
	// The counters are static per class, so these tests run one at a time.
	[Collection( "Devices" )]
	public class DeviceCountTests {
		[Fact]
		public void CountsFollowCreatesAndDisposesPerClass() {
			var a = new G_Audion16();
			uint before = a.GetObjectCount();
			var b = new G_Audion16();
			Assert.Equal( before + 1, a.GetObjectCount() );
			a.Dispose();
			Assert.Equal( before, b.GetObjectCount() );
			b.Dispose();
			// a was alive when before was read, so with both disposed the count ends one below
			// that reading.
			Assert.Equal( before - 1, b.GetObjectCount() );
		}

		[Fact]
		public void SecondDisposeDoesNotCountDownAgain() {
			var keep = new G_Audion16();
			var a = new G_Audion16();
			uint before = keep.GetObjectCount();
			a.Dispose();
			a.Dispose();
			Assert.Equal( before - 1, keep.GetObjectCount() );
			keep.Dispose();
		}

		[Fact]
		public void PlusObjectCountsInBothClassesAndReleasesBoth() {
			var plain = new G_Audion16();
			uint plainBefore = plain.GetObjectCount();
			var plus = new G_Audion16plus();
			uint plusCount = plus.GetObjectCount();
			Assert.Equal( plainBefore + 1, plain.GetObjectCount() );
			plus.Dispose();
			Assert.Equal( plainBefore, plain.GetObjectCount() );
			var other = new G_Audion16plus();
			// plusCount was read with one plus object alive, so reading the same count with a new
			// one shows the dispose above counted the plus class down too.
			Assert.Equal( plusCount, other.GetObjectCount() );
			other.Dispose();
			plain.Dispose();
		}

		[Fact]
		public void EachMdaNameReachesItsOwnSlot() {
			// Inclusive: fields MDA0 through MDA112 are checked, 113 in all.
			for( int slot = 0; slot <= 112; slot++ ) {
				Assert.Equal( "MDA_" + slot, typeof( G_Audion16_Common.MdaParameters ).GetField( "MDA" + slot ).GetValue( null ) );
			}
		}
	}
}
