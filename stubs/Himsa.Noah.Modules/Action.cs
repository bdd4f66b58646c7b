// Stand-in for HIMSA's Noah module API: the data that a module and Noah exchange.
namespace Himsa.Noah.Modules
{
    using System;

    public class Action
    {
        private byte[] _publicData;

        public DateTime ActionGroup { get; set; }

        public DateTime CreateDate { get; set; }

        public string Description { get; set; }

        public DataType DataType { get; set; }

        public byte[] GetPublicData()
        {
            return this._publicData;
        }

        public void SetPublicData(byte[] data)
        {
            this._publicData = data;
        }
    }

    public class DataType
    {
        public short Code { get; set; }

        public short Format { get; set; }

        public short FormatExt { get; set; }
    }

    public class Patient
    {
        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string HomeTelephone { get; set; }

        public string LastName { get; set; }

        public string MobileTelephone { get; set; }

        public string PostalCode { get; set; }

        public string Province { get; set; }

        public string WorkTelephone { get; set; }
    }

    public interface ICallbackHandler
    {
        bool AcceptToDisconnect();

        bool CanSwitchPatient();
    }

    public enum ConnectRes
    {
        EOK,
        ERefused
    }

    public enum SwitchPatientRes
    {
        EOK,
        ECancelled
    }

    public enum NotificationType
    {
        AccBase,
        ForceDisconnect
    }
}
