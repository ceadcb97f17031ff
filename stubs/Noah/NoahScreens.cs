// Stand-in for Noah's own screens (host side of the Noah client service stand-in): what a user of
// Noah does there, for examples and tests: create patients and users and make them current.
using System;

namespace Privevex.Noah.ClientIF
{
    public static partial class NoahScreens
    {
        public static int CreatePatient(string firstName, string lastName, DateTime birthDate)
        {
            return NoahService.Change(db =>
            {
                var patient = new PatientRecord { Id = db.NextId(), FirstName = firstName, LastName = lastName, BirthDate = birthDate, CreateDate = DateTime.Now };
                db.Patients.Add(patient);
                return patient.Id;
            });
        }

        public static int CreateUser(string name, string initials)
        {
            return NoahService.Change(db =>
            {
                var user = new UserRecord { Id = db.NextId(), Name = name, Initials = initials };
                db.Users.Add(user);
                return user.Id;
            });
        }

        public static void SelectPatient(int patientId)
        {
            NoahService.Change(db => db.CurrentPatientId = patientId);
            NoahService.Raise(0, NCEventType.PatientChanged, 0, 0);
        }

        public static void SelectUser(int userId)
        {
            NoahService.Change(db => db.CurrentUserId = userId);
            NoahService.Raise(0, NCEventType.UserChanged, 0, 0);
        }
    }
}
