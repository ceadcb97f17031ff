using System;
using System.IO;
using Privevex.Noah.ClientIF;
using Xunit;

// Tests share the process's Noah stand-in and the machine's registry, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	/// <summary>Points the Noah stand-in at this test run's own database file.</summary>
	static class TestNoah {
		static TestNoah() {
			Environment.SetEnvironmentVariable( "NOAH_DATABASE", Path.Combine( Path.GetTempPath(), "noah-tests-" + Guid.NewGuid().ToString( "N" ) + ".db" ) );
		}

		/// <summary>A fresh Noah with its service up.</summary>
		public static void Fresh() {
			NoahService.Reset();
			NoahService.Start();
		}
	}
}
