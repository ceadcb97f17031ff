/*
 * Collection of Manufacturer objects that only code in its own assembly can create.
 */
namespace Privevex.Noah.Modules
{
    public class Manufacturers : NoahObjectCollection<Manufacturer>
    {
        internal Manufacturers()
        {
        }
    }
}
