/*
 * Holds a manufacturer id, a key and raw bytes; the properties are set in the constructor and have
 * private setters.
 */
namespace Privevex.Noah.Modules
{
    public class ManufacturerSetup
    {
        public ManufacturerSetup(int manufacturerID, string key, byte[] data)
        {
            this.ManufacturerID = manufacturerID;
            this.Key = key;
            this.Data = data;
        }

        public int ManufacturerID { get; private set; }
        public string Key { get; private set; }
        public byte[] Data { get; private set; }
    }
}
