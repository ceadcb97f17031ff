namespace Privevex.Noah.Common
{
    /// <summary>
    /// The Type of a Transaction Order
    /// </summary>
    public enum TransactionOrderType
    {
        /// <summary>
        /// Undefined sits at -1 so that the default value 0 means an ordinary product order.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// A normal Product Order
        /// </summary>
        Order = 0,
        /// <summary>
        /// Product Return Request
        /// </summary>
        Return = 1, 
        /// <summary>
        /// Device Repair Request
        /// </summary>
        Repair = 2, 
        /// <summary>
        /// Warranty Purchase of Extra Consumables
        /// </summary>
        WarrantyPurchase = 3, 
        /// <summary>
        /// Warranty Extension Purchase of a Device
        /// </summary>
        WarrantyExtension = 4,  
        /// <summary>
        /// Warranty Assignment
        /// </summary>
        WarrantyAssignment = 5
    }

    /// <summary>
    /// The Various Types of StatusUpdates Possible 
    /// </summary>
    public enum StatusUpdateType 
    {
        /// <summary>
        /// Transaction has mixed StatusUpdates - i.e. some Accepted some Declined
        /// </summary>
        Mixed = -2,
        /// <summary>
        /// Undefined and Mixed are negative so that they stay apart from the real update kinds,
        /// which count up from 0.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Something was Transmitted
        /// </summary>
        Transmitted = 0, 
        /// <summary>
        /// The numeric values are contiguous from 0 to 17; new kinds belong at the end so existing
        /// stored values keep their meaning.
        /// </summary>
        OrderReceived = 1, 
        Accepted = 2, 
        Declined = 3, 
        ManufacturerRequest = 4, 
        Modified = 5, 
        Canceled = 6, 
        ProductionStatus = 7, 
        BackOrder = 8, 
        BackOrderFulfilled = 9, 
        ReceivedProduct = 10, 
        Shipped = 11, 
        PartialShipped = 12, 
        MemoUpdate = 13, 
        OrderPlacedViaPrinter = 14,
        RequestCancel = 15,
        TransmissionIssue = 16,
        ModificationRequest = 17
    }
}
