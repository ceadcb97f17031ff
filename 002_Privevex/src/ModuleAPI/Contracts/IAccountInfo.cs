/*
 * Declares two contracts. IAccountInfo is a read-only set of account and contact fields whose only
 * method takes an untyped request object. IModuleEvents is a list of notifications raised with the
 * plain EventHandler signature. Neither interface refers to the other, and no property here has a
 * setter, so all values must come from an implementing class.
 */
namespace ModuleAPI.Contracts
{
    internal interface IAccountInfo
    {
        /// <summary>
        /// The parameter is typed object, so the compiler checks nothing about what is passed, and
        /// implementations must test or cast it themselves.
        /// </summary>
        void Fill(object httpRequest);

        string FirstName { get; }
        string LastName { get; }
        string Company { get; }
        string Address1 { get; }
        int AccountNumber { get; }
        string Address2 { get; }
        string City { get; }
        string PostalCode { get; }
        string Country { get; }
        string Phone { get; }
        string Fax { get; }
        string Email { get; }
        int ShopId { get; }
        int UserId { get; }
        string ShopName { get; }
        int CountryId { get; }
        string State { get; }
        string Region { get; }
        string Title { get; }
        string Department { get; }
        int ClinicId { get; }
        string Mobile { get; }
    }

    /// <summary>
    /// Every event uses System.EventHandler, so handlers receive only a sender and EventArgs and
    /// must query the source for any details.
    /// </summary>
    internal interface IModuleEvents
    {
        event System.EventHandler SessionFilterChanged;

        event System.EventHandler LanguageChanged;

        event System.EventHandler ModuleFilterChanged;

        event System.EventHandler UserUpdated;

        event System.EventHandler ClientUpdated;

        event System.EventHandler ManufacturersUpdated;

        event System.EventHandler ActionCategoriesUpdated;

        event System.EventHandler SafeToClose;

        event System.EventHandler eTONAEnabled;

        event System.EventHandler eTONADisabled;

        event System.EventHandler EnableeTONADeclined;

        event System.EventHandler SessionAdded;

        event System.EventHandler ActionAdded;

        event System.EventHandler ActionsAdded;

        event System.EventHandler ActionRemoved;

        event System.EventHandler ActionRestored;

        event System.EventHandler ActionUpdated;

        event System.EventHandler SessionRemoved;

        event System.EventHandler UnboundActionRemoved;

        event System.EventHandler UnboundActionRestored;

        event System.EventHandler UnboundActionPurged;

        event System.EventHandler UnboundActionAdded;

        event System.EventHandler UnboundActionUpdated;
    }
}
