/*
 * Records a rejected email by sender, recipient and subject, keyed by its time value, and streams
 * it in format version 1 with the time first.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Table <c>ScanEmailRejected</c> holds basic information (Sender, SendTo and Subject) about the rejected emails, which have been
    /// processed by the user and deemed unwanted in the revision email system.
    /// </summary>
    public class ScanEmailRejected : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Unisave generated code

        int _CompanyId;
        public DateTime _Time;
        public string _Sender, _SendTo, _Subject;

        public Type BaseEntityType() { return typeof(ScanEmailRejected); }
        /// <summary>
        /// Equality needs the argument's time to be set, meaning not DateTime.MinValue, and then
        /// compares times only. Two records with the same time but different senders count as
        /// equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as ScanEmailRejected;
            if (U != null && U._Time != DateTime.MinValue)
                return _Time == U._Time;
            return (this == U);
        }
        public override int GetHashCode()
        {
            // The hash follows the time alone, matching what Equals compares for set times.
            return _Time.GetHashCode();
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.ScanEmailRejected; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeSmallDateTime(_Time, w);
            w.write(_Sender);
            w.write(_SendTo);
            w.write(_Subject);
        }
        /// <summary>
        /// Reads the time and then sender, recipient and subject in saveFields order; the time uses
        /// the reader that pairs with writeSmallDateTime.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Time = StreamingManager.readSmallDateTime(r);
            _Sender = r.readString();
            _SendTo = r.readString();
            _Subject = r.readString();
        }

        /// <summary>
        /// Only the first nonzero company sticks through this setter, while loadFields assigns the
        /// field directly from the reader.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        #endregion
    }
}
