using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
    public partial class EventPublisher
    {
        /// <summary>
        /// Delivers Noah's events to the subscribers on its own thread, in the order they came.
        /// </summary>
        private Privevex.Noah.ModuleAPI.StoreSender _storeSender;

        private void InitializeComponent()
        {
            _storeSender = new Privevex.Noah.ModuleAPI.StoreSender(this);
        }

        /// <summary>
        /// Queues an event of Noah for the subscribers.
        /// </summary>
        internal void Store(INCEventArgs e)
        {
            _storeSender.AddEvent(e);
        }
    }
}
