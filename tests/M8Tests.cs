using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Xunit;
using Action = Privevex.Noah.Modules.Action;
using Module = Privevex.Noah.Modules.Module;

namespace Tests {
	public class M8Tests {
		/// <summary>
		/// Module ids put the manufacturer in the upper 16 bits and its own module number in the
		/// lower 16, so 48 &lt;&lt; 16 = 3145728 and module 26 of manufacturer 48 is 3145754.
		/// </summary>
		const int Manufacturer48 = 48 << 16;

		/// <summary>Registers a module as its installer would: in a category, with one protocol and
		/// the modules of its manufacturer it may work as.</summary>
		static void Register( int manufacturerId, int moduleId, int category, short protocol, params short[] aliases ) {
			var hiFitting = new Registration.DataType { DataTypeCode = 131, DataFmtStd = 100 };
			using( var registration = new Registration() ) {
				registration.RegisterModule( new RegistrationData {
					ModuleName = "Module " + moduleId, Version = "1", ManufacturerId = manufacturerId, ManufacturerModuleId = moduleId, ModuleCategory = category, ExePath = "module.exe",
					ActionMake = new List<Registration.DataType> { hiFitting },
					Protocols = new List<Registration.Protocol> { new Registration.Protocol { Code = protocol, DataTypes = new List<Registration.DataType> { hiFitting } } },
					ModuleAlias = aliases.Select( id => new Registration.ModuleAlias { ManufacturerId = (short)manufacturerId, ModuleId = id } ).ToList()
				} );
			}
		}

		static void RegisterConverter() {
			using( var registration = new Registration() ) {
				registration.RegisterActionConverter( "converter.dll", 131, 100, 101, false );
			}
		}

		/// <summary>The test module connected anew, so that it reads Noah's catalogues as they are now.</summary>
		internal static Privevex.Noah.Modules.ModuleAPI Reconnect( TestModule module ) {
			// The old connection is disposed first because catalogues are read once per
			// connection, and only a new connection sees registrations made after it opened.
			module.Api.Dispose();
			var api = new Privevex.Noah.Modules.ModuleAPI();
			api.Connect( TestModule.ModuleId, module );
			return api;
		}

		[Fact]
		public void ModuleReadsNoahsCatalogues() {
			using( var module = new TestModule() ) {
				Register( 48, 26, 0, 1 );
				RegisterConverter();
				using( var api = Reconnect( module ) ) {
					Assert.Equal( "Dalvarel", api.Manufacturer.Name );
					Assert.Equal( new short[] { 48 }, api.Manufacturers.Select( m => m.Code ) );
					Assert.Equal( new[] { "Fitting" }, api.ModuleCategories.Select( c => c.Name ) );
					Module registered = api.Modules.Single( m => m.ModuleId == Manufacturer48 + 26 );
					Assert.Equal( "Fitting", registered.Category.Name );
					Assert.Equal( new short[] { 1 }, registered.Protocols.Select( p => p.Number ) );
					Assert.Equal( "131/100", string.Join( ",", registered.CanMake.Select( d => d.Code + "/" + d.Format ) ) );
					ActionConverter converter = api.ActionConverters.Single();
					Assert.Equal( "converter.dll 131 100 101", string.Join( " ", converter.CLSID, converter.DataType, converter.FromDataFmt, converter.ToDataFmt ) );
					// A new action takes only a data type that Noah knows.
					new Action().DataType = new DataType( 131, 100, 0 );
					// Format 7 of data type 131 was never registered, so Noah refuses it.
					Assert.Throws<InvalidOperationException>( () => new Action().DataType = new DataType( 131, 7, 0 ) );
				}
			}
		}

		[Fact]
		public void ModuleFilterKeepsModulesOfTheCategoryOrProtocol() {
			using( var module = new TestModule() ) {
				NoahScreens.AddModuleCategory( 1, "Measurement" );
				Register( 48, 26, 0, 1 );
				Register( 48, 27, 1, 2 );
				using( var api = Reconnect( module ) ) {
					Modules modules = api.Modules;
					Protocol protocol1 = modules.Single( m => m.ModuleId == Manufacturer48 + 26 ).Protocols.Single();
					var filter = new ModuleFilter { Category = api.ModuleCategories.Single( c => c.Code == 1 ) };
					// A copy is assigned, so the list is filtered only by what the filter holds at
					// this point.
					modules.Filter = filter.Copy();
					Assert.Equal( new[] { 27 }, modules.Select( m => m.ModuleId - Manufacturer48 ) );
					modules.Filter = new ModuleFilter { Protocol = protocol1 };
					Assert.Equal( new[] { 26 }, modules.Select( m => m.ModuleId - Manufacturer48 ) );
					// Resetting the filter in place brings every module back without assigning a
					// new filter.
					modules.Filter.Reset();
					// Module 25 is listed though this test never registers it, so it is registered
					// before the test starts.
					Assert.Equal( new[] { 25, 26, 27 }, modules.Select( m => m.ModuleId - Manufacturer48 ).OrderBy( id => id ) );
				}
			}
		}

		[Fact]
		public void ModuleAliasMustBeOneNoahAllows() {
			using( var module = new TestModule() ) {
				// Only module 25 lists 26 as an alias, which is what makes 26 an allowed alias
				// below.
				Register( 48, 25, 0, 1, 26 );
				Register( 48, 26, 0, 1 );
				Register( 48, 27, 0, 1 );
				// Manufacturer 49 also has a module 26, so the refusal below comes from the other
				// manufacturer and not from an unregistered id.
				Register( 49, 26, 0, 1 );
				using( var api = Reconnect( module ) ) {
					api.ModuleAlias = Manufacturer48 + 26;
					Assert.Equal( Manufacturer48 + 26, api.ModuleAlias );
					// Not in the module's aliases, another manufacturer's, not registered: refused,
					// and the alias set before stays.
					foreach( int refused in new[] { Manufacturer48 + 27, ( 49 << 16 ) + 26, Manufacturer48 + 99 } ) {
						Assert.Throws<InvalidOperationException>( () => api.ModuleAlias = refused );
						Assert.Equal( Manufacturer48 + 26, api.ModuleAlias );
					}
					// Zero clears the alias and is accepted.
					api.ModuleAlias = 0;
					Assert.Equal( 0, api.ModuleAlias );
				}
			}
		}

		[Fact]
		public void CataloguesAreReadOncePerConnection() {
			using( var module = new TestModule() ) {
				Assert.Empty( module.Api.ActionConverters );
				RegisterConverter();
				// A converter registered after connecting stays invisible to this connection.
				Assert.Empty( module.Api.ActionConverters );
				using( var api = Reconnect( module ) ) {
					Assert.Single( api.ActionConverters );
				}
			}
		}
	}
}
