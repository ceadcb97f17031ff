using System;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Xunit;

namespace Tests {
	public class M2Tests {
		[Fact]
		public void ModuleConnectsAgainAfterDispose() {
			using( var first = new TestModule() ) {
				Assert.True( first.Api.IsNoahAlive() );
			}
			using( var second = new TestModule() ) {
				Assert.True( second.Api.IsNoahAlive() );
			}
		}
	}
}
