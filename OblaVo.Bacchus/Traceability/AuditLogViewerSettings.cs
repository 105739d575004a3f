using System;
using System.Xml;
using CSLA;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.CSLAUtils.Session;

namespace OblaVo.Bacchus.Traceability
{
	#region Business Objects

    /// <summary>
    /// Wraps audit log viewer's settings
    /// </summary>
    [Serializable()]
    public class AuditLogViewerSettings : ModuleSettingsBase
    {
        #region Members 

        private string mEventDateXml;
        private int mModuleID;
        private int mEventTypeID;
        private int mMonitoredFieldID;
        private string mPerformedByName;
        private string mIdentifier;
         
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of AuditLogViewerSettings class
        /// </summary>	
        private AuditLogViewerSettings()
        {
        }

        /// <summary>
        /// The person ID doubles as the settings object's ID, so each person has exactly one
        /// settings record.
        /// </summary>
        private AuditLogViewerSettings(int ID) : this()
        {
            SetID(ID);
        }

        #endregion
        
        #region DataPortal

        /// <summary>
        /// Invoked by the server-side DataPortal when creating
        /// the settings object.
        /// </summary>
        /// <param name="criteria">The criteria value passed
        /// to the data source.</param>
        protected override void DataPortal_Create(Object criteria)
        {
            // Create only assigns the ID; the filter fields keep their defaults (zero or null)
            // until set.
            Criteria crit = (Criteria)criteria;
            SetID(crit.ID);
        }

        protected override void DataPortal_Fetch(object criteria)
        {
            Criteria crit = (Criteria)criteria;

            // Fetch loads the common settings first; SetID follows so the object carries the
            // requested person ID either way.
            Fetch(crit.ID); // Loads Common Settings
            SetID(crit.ID);
        }

        /// <summary>
        /// Used by the base class to rebuild criteria from the current ID, so a later re-fetch
        /// reads the same person's settings.
        /// </summary>
        protected override CriteriaBase NewCriteria()
        {
            return new Criteria(base.ID);
        }

        protected override void ReFetch()
        {
            Fetch(base.ID); // Fetches Common Settings
        }

        #endregion

        #region ISettingsProvider Overrides - Name

        public override string FriendlyName
        {
            // This name identifies the settings type in storage and must stay stable, or saved
            // settings would no longer be matched.
            get { return "AuditLogViewerSettings"; }
        } 

        #endregion

        #region DoLoadSettings/DoSerializeSettings

        /// <summary>
        /// Each filter value is written as an element named after its field with the value in a
        /// "Val" attribute; the reading side has to use the same element names.
        /// </summary>
        protected override void DoSerializeSettings(XmlTextWriter writer)
        {
            // The base settings are written first, so the module filters follow them in the same
            // document.
            base.DoSerializeSettings(writer);

            writer.WriteStartElement("mModuleID");
            writer.WriteAttributeString("Val", Convert.ToString(ModuleID));
            writer.WriteEndElement();

            writer.WriteStartElement("mEventTypeID");
            writer.WriteAttributeString("Val", Convert.ToString(EventTypeID));
            writer.WriteEndElement();

            writer.WriteStartElement("mMonitoredFieldID");
            writer.WriteAttributeString("Val", Convert.ToString(MonitoredFieldID));
            writer.WriteEndElement();

            writer.WriteStartElement("mPerformedByName");
            // The string fields can be null on a new object; they are written as they stand.
            writer.WriteAttributeString("Val", PerformedByName);
            writer.WriteEndElement();

            writer.WriteStartElement("mIdentifier");
            writer.WriteAttributeString("Val", Identifier);
            writer.WriteEndElement();

            writer.WriteStartElement("mEventDateXml");
            writer.WriteAttributeString("Val", EventDateXml);
            writer.WriteEndElement();
        }


        #endregion DoLoadSettings/DoSerializeSettings

        #region Properties

        public int ModuleID
        {
        	get { return mModuleID; }
        	set { mModuleID = value; }
        }

        public int EventTypeID
        {
			get { return mEventTypeID; }
			set { mEventTypeID = value; }
        }

        public int MonitoredFieldID
        {
			get { return mMonitoredFieldID; }
			set { mMonitoredFieldID = value; }
        }

        public string PerformedByName
        {
			get { return mPerformedByName; }
			set { mPerformedByName = value; }
        }

        public string Identifier
        {
			get { return mIdentifier; }
			set { mIdentifier = value; }
        }

        public string EventDateXml
        {
        	get { return mEventDateXml; }
        	set { mEventDateXml = value; }
        } 

        #endregion

        #region Public methods

        /// <summary>
        /// Creates a new Audit Log Viewer Settings
        /// </summary>
        /// <param name="personID">The ID of the person the settings are to be stored for</param>
        /// <returns>The new Audit Log Viewer Settings object</returns>
        public static AuditLogViewerSettings NewAuditLogViewerSettings(int personID)
        {
            // Nothing is loaded here; the object exists only in memory until it is saved.
            AuditLogViewerSettings auditLogViewerSettings = new AuditLogViewerSettings(personID);

            return auditLogViewerSettings;
        }

        /// <summary>
        /// Gets existing Audit Log Viewer Settings
        /// </summary>
        /// <param name="personID">The ID of the person the settings have been stored for</param>
        /// <returns>The existing persistent Audit Log Viewer Settings object</returns>
        public static AuditLogViewerSettings GetAuditLogViewerSettings(int personID)
        {
            // The object comes through the session, so the data portal calls DataPortal_Fetch with
            // this criteria. The cast yields null if the session returns some other type.
            return Session2.Instance().GetObject(new Criteria(personID)) as AuditLogViewerSettings;
        }

        #endregion

        #region Criteria

        /// <summary>
        /// Used by CSLA.Net as a filter for the data source
        /// </summary>
        [Serializable()]
        protected class Criteria : CriteriaBase
        {
            /// <summary>
            /// -1 is the default before the constructor assigns the person ID.
            /// </summary>
            public int ID = -1;

            public Criteria(int id) : base(typeof(AuditLogViewerSettings))
            {
                ID = id;
            }
        }

        #endregion
    }

	#endregion
}
