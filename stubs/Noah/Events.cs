// Stand-in for the Noah client service: the kinds of event it raises to connected clients. The
// numbers are those that EventPublisher's switch maps to module notifications.
namespace Privevex.Noah.ClientIF
{
    public enum NCEventType
    {
        ActionAdded = 2,
        ActionsAdded = 3,
        ActionDeleted = 5,
        ActionMovedIn = 8,
        ActionMovedOut = 9,
        NewSession = 10,
        RemoveSession = 11,
        NCSubmitOrderRequest = 12,
        OnlineRequestOrderStatusRequest = 13,
        OnlineOrderStatus = 14,
        NCRequestOrderReceiptRequest = 15,
        NCRequestOrderStatusRequest = 16,
        OrderStatus = 17,
        NCOrderStatus = 18,
        ActionClicked = 28,
        ActionEditStarted = 29,
        ActionEditEnded = 30,
        SocketConnection = 60
    }
}
