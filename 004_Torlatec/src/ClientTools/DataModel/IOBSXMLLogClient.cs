/*
 * Wraps the date, direction, session id and raw data of the IOBSXMLLog record as labelled public
 * properties for client display. Unlike the claim wrapper it raises no change notifications, so
 * bound views do not refresh when a value is set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class IOBSXMLLogClient : IOBSXMLLog {
        [Display(Name = "Færsludagur")]
        public DateTime TransactionDate { get { return _TransactionDate; } set { _TransactionDate = value; } }
        [Display(Name = nameof(IOBSClaimTableText.Direction), ResourceType = typeof(IOBSClaimTableText))]
        public string Direction { get { return _Direction; } set { _Direction = value; } }
        [Display(Name = nameof(IOBSClaimTableText.SessionId), ResourceType = typeof(IOBSClaimTableText))]
        public string SessionId { get { return _SessionId; } set { _SessionId = value; } }
        [Display(Name = nameof(IOBSClaimTableText.Data), ResourceType = typeof(IOBSClaimTableText))]
        public byte[] Data { get { return _Data; } set { _Data = value; } }
    }
}
