using System.Xml.Serialization;

namespace Off_Helper_Core.Result
{
    public class offResponse
    {
        public offResponse()
        {
            version = "5.0";
            message = "";
            status = null;
            offCommands = "";
            open = "";
        }

        public string version;
        public string message;
        public string open;

        [XmlIgnore()]
        public bool messageSpecified
        {
            get
            {
                return (message.Length > 0);
            }
        }

        [XmlIgnore()]
        public bool openSpecified
        {
            get
            {
                return (open.Length > 0);
            }
        }

        public Status status;
        [XmlIgnore()]
        public bool statusSpecified
        {
            get
            {
                return (status != null);
            }
        }

        public string offCommands;
        [XmlIgnore()]
        public bool offCommandsSpecified
        {
            get
            {
                return (offCommands.Length > 0);
            }
        }
    }

    public class Status
    {
        public Status()
        {
            action = "";
            delay = "";
            cancelled = "";
        }

        public string action;
        [XmlIgnore()]
        public bool actionSpecified
        {
            get
            {
                return (action.Length > 0);
            }
        }

        public string cancelled;
        [XmlIgnore()]
        public bool cancelledSpecified
        {
            get
            {
                return (cancelled.Length > 0);
            }
        }

        public string delay;
        [XmlIgnore()]
        public bool delaySpecified
        {
            get
            {
                return (delay.Length > 0);
            }
        }
    }
}
