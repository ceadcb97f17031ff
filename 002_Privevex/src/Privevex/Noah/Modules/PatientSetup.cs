namespace Privevex.Noah.Modules
{
    /// <summary>
    /// Implements the Noah Patient Setup support.
    /// </summary>
    public class PatientSetup
    {
        /// <summary>
        /// Gets the Id of the patient setup.
        /// </summary>
        public int ID { get; internal set; }
        /// <summary>
        /// Gets the create date of the patient setup.
        /// </summary>
        public System.DateTime CreateDate { get; internal set; }
        /// <summary>
        /// Gets the patient ID of the patient setup.
        /// </summary>
        public int PatientId { get; internal set; }
        /// <summary>
        /// Gets the module ID of the patient setup.
        /// </summary>
        public int ModuleId { get; internal set; }
        /// <summary>
        /// Gets the setup blob of the patient setup.
        /// </summary>
        public byte[] Setup { get; internal set; }
    }
}
