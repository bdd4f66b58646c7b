/*
 * Read-only view of a Noah patient record. Each property reads through to the wrapped native
 * object on every access, so values are not copied at construction and follow that object's
 * current state.
 */
using Himsa.Noah.Modules;
using System;

namespace Noah.Integration
{
    public class Patient
    {
        private readonly Himsa.Noah.Modules.Patient _patient;

        public string Address1 => this._patient.Address1;

        public string Address2 => this._patient.Address2;

        public string City => this._patient.City;

        public string Email => this._patient.Email;

        public string FirstName => this._patient.FirstName;

        public string HomeTelephone => this._patient.HomeTelephone;

        public string LastName => this._patient.LastName;

        public string MobileTelephone => this._patient.MobileTelephone;

        public string PostalCode => this._patient.PostalCode;

        public string Province => this._patient.Province;

        public string WorkTelephone => this._patient.WorkTelephone;

        /// <summary>
        /// Internal, so instances come only from this assembly, as in GetCurrentPatient; a null
        /// record is rejected here rather than at property access.
        /// </summary>
        internal Patient(Himsa.Noah.Modules.Patient patient)
        {
            this._patient = patient ?? throw new ArgumentNullException(nameof(patient));
        }
    }
}
