/*
 * Wraps CRM server operations for a company session. Each method starts a command with a fixed
 * method Guid, writes its arguments in a fixed order, and sends it through the base class. When
 * handlers are attached, it raises an event with the same call task and the original arguments.
 * Most methods hand back the server's error code as their result. ConvertToDebtor also reads the
 * server's answer back into the caller's debtor object and updates the company's debtor and
 * prospect caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.Common;
using DMCrm = Torlatec.DataModel;

namespace Torlatec.API.Crm
{
    public class CrmAPI : BaseAPI
    {
        public CrmAPI(Session session, DMCrm.Company CompanyEntity) : base(session, CompanyEntity) { }
        public CrmAPI(BaseAPI api) : base(api) { }

        /// <summary>
        ///  Create follow-up for all members in campaign
        /// </summary>
        /// <param name="Campaign"></param>
        /// <param name="FollowUp"></param>
        /// <returns></returns>
        public Task<ErrorCodes> CreateFollowUpMembers(DMCrm.CrmCampaign Campaign, DMCrm.CrmFollowUp FollowUp)
        {
            CheckCompany(Campaign);
            var command = InitCall(new Guid(0x26D4C3A0, 0x3094, 0x47EA, 0xA6, 0xC1, 0x81, 0x7A, 0xF0, 0xAE, 0xC1, 0x65));
            // The server reads the campaign row id first and then the serialized follow-up, so
            // these two writes must stay in this order.
            command.writeNum(Campaign.RowId);
            command.ToStream(FollowUp);
            var task = CallErrorCode(command);
            // Handlers receive the same task that is returned to the caller, along with the
            // original arguments.
            if (hasEventHandler)
                callEvent(task, new object[] { Campaign, FollowUp });
            return task;
        }

        /// <summary>
        /// Deletes all members in campaign
        /// </summary>
        /// <param name="Campaign"></param>
        /// <returns></returns>
        public Task<ErrorCodes> DeleteMembers(DMCrm.CrmCampaign Campaign)
        {
            CheckCompany(Campaign);
            var command = InitCall(new Guid(0x170D575B, 0x3A17, 0x4D1E, 0xAD, 0x99, 0x52, 0xE8, 0x44, 0xCA, 0x3, 0x64));
            command.writeNum(Campaign.RowId);
            var task = CallErrorCode(command);
            if (hasEventHandler)
                callEvent(task, new object[] { Campaign });
            return task;
        }

        /// <summary>
        /// Converts a prospect into a debtor on the server, fills the passed debtor with the
        /// server's reply and updates the local caches; the returned task completes only after that
        /// work is done.
        /// </summary>
        public Task<ErrorCodes> ConvertToDebtor(DMCrm.CrmProspect prospect, DMCrm.Debtor debtor)
        {
            CheckCompany(prospect);
            var command = InitCall(new Guid(0x7B18D130, 0x2F29, 0x468D, 0xA7, 0x57, 0xA3, 0x34, 0x89, 0x42, 0xE0, 0xBA));
            command.writeNum(prospect.RowId);
            command.ToStream(debtor);

            // With RunContinuationsAsynchronously, code awaiting the returned task does not run
            // inline inside the continuation below that sets the result.
            TaskCompletionSource<ErrorCodes> tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
            var task = Call(command);
            task.ContinueWith((res) =>
            {
                // A cancelled call cancels the returned task, while a faulted call does not throw:
                // it yields ConnectionError as the result and records it in _LastError.
                if (res.IsCanceled)
                    tcs.TrySetCanceled();
                else if (res.IsFaulted)
                {
                    _LastError = ErrorCodes.ConnectionError;
                    tcs.TrySetResult(ErrorCodes.ConnectionError);
                }
                else
                {
                    var resultValue = unpack(res.Result);
                    ErrorCodes result;
                    // A null unpacked reply gives no new data; the result is then whatever
                    // _LastError holds at this point.
                    if (resultValue != null)
                    {
                        // The reply is read into the caller's own debtor instance, so that object
                        // holds the server's values once the task completes.
                        var reader = StreamingManagerReuse.Create(CompanyId, 0, resultValue);
                        reader.ToObject(debtor);
                        reader.Release();

                        // The new debtor is updated in the debtor cache and the prospect is
                        // removed from the prospect cache; either step is skipped when that cache
                        // is not loaded.
                        var debcache = CompanyEntity.GetCache(typeof(DMCrm.Debtor));
                        if (debcache != null)
                            Torlatec.API.System.CrudAPI.UpdateCache(debcache, debtor, Torlatec.Common.CacheUpdateAction.Update);
                        debcache = CompanyEntity.GetCache(typeof(DMCrm.CrmProspect));
                        if (debcache != null)
                            Torlatec.API.System.CrudAPI.UpdateCache(debcache, prospect, Torlatec.Common.CacheUpdateAction.Delete);

                        result = ErrorCodes.Succeeded;
                    }
                    else
                        result = _LastError;
                    tcs.TrySetResult(result);
                }
            }, TaskContinuationOptions.None).ContinueWith(t => { if (t.IsFaulted) tcs.TrySetException(t.Exception.InnerExceptions); });
            // The event is given the raw call task, not the returned tcs.Task, so handlers see the
            // call before the reply is read back and the caches are updated.
            if (hasEventHandler)
                callEvent(task, new object[] { prospect, debtor });
            return tcs.Task;
        }

        /// <summary>
        /// Send mail to all in campaign
        /// </summary>
        /// <param name="Smtp"></param>
        /// <param name="Campaign"></param>
        /// <param name="AddFollowUp"></param>
        /// <param name="InclCampaignAttachments"></param>
        public Task<ErrorCodes> SendMail(DMCrm.CompanySMTP Smtp, DMCrm.CrmCampaign Campaign, DMCrm.CrmFollowUp AddFollowUp = null, bool InclCampaignAttachments = false)
        {
            CheckCompany(Smtp);
            CheckCompany(Campaign);
            // Layout: SMTP number, campaign row id, a zero member-list flag, a follow-up flag with
            // the follow-up when present, then the attachments flag.
            var command = InitCall(new Guid(0x21AFF6D4, 0x4953, 0x47E4, 0x9D, 0x15, 0xB1, 0xC5, 0x22, 0x56, 0x63, 0x92));
            command.write(Smtp._Number);
            command.writeNum(Campaign.RowId);
            command.writeByte((Byte)0); // No SmtpList
            if (AddFollowUp != null)
            {
                command.writeByte((Byte)1); // has a follow
                command.ToStream(AddFollowUp);
            }
            else
                command.writeByte((Byte)0); // has no follow
            command.write(InclCampaignAttachments);
            var task = CallErrorCode(command);
            if (hasEventHandler)
                callEvent(task, new object[] { Smtp, Campaign, AddFollowUp });
            return task;
        }

        public Task<ErrorCodes> SendMail(DMCrm.CompanySMTP Smtp, IEnumerable<DMCrm.CrmCampaignMember> CampaignList, DMCrm.CrmFollowUp AddFollowUp = null)
        {
            CheckCompany(Smtp);
            // This uses the same server method as the campaign overload but sends a zero campaign
            // row id and an explicit member list.
            var command = InitCall(new Guid(0x21AFF6D4, 0x4953, 0x47E4, 0x9D, 0x15, 0xB1, 0xC5, 0x22, 0x56, 0x63, 0x92));
            command.write(Smtp._Number);
            command.writeNum(0); // No Campaign
            command.writeByte((Byte)1); // has a member list
            // CampaignList is enumerated twice, once here for Count and once in the loop, so it
            // must yield the same members both times or the count will not match the entries
            // written.
            command.writeNum(CampaignList.Count());
            foreach (var c in CampaignList)
            {
                // Each member is written as its type byte followed by its row id.
                command.writeByte((Byte)c._DCType);
                command.writeNum(c._DCRowId);
            }
            if (AddFollowUp != null)
            {
                command.writeByte((Byte)1); // has a follow
                command.ToStream(AddFollowUp);
            }
            else
                command.writeByte((Byte)0); // has no follow
            // Campaign attachments are always off in this overload.
            command.writeByte((Byte)0); // No Campaign attachments
            var task = CallErrorCode(command);
            if (hasEventHandler)
                callEvent(task, new object[] { Smtp, CampaignList, AddFollowUp });
            return task;
        }

        /// <summary>
        /// Sends a test mail to one address, identifying the SMTP setup by its name rather than its
        /// number.
        /// </summary>
        public Task<ErrorCodes> SendMailTest(DMCrm.CompanySMTP Smtp, string Email, string Name, DMCrm.CrmCampaign Campaign = null, bool InclCampaignAttachments = false)
        {
            var command = InitCall(new Guid(0x115A24FC, 0x2770, 0x4C61, 0x87, 0x19, 0xCC, 0x63, 0x93, 0x12, 0xC2, 0xF5));
            command.write(Smtp._Name);
            command.write(Email);
            command.write(Name);
            // With a campaign, the row id and attachment flag are written; without one, two zero
            // bytes take those positions.
            if (Campaign != null)
            {
                command.writeNum(Campaign.RowId);
                command.write(InclCampaignAttachments);
            }
            else
            {
                command.writeByte(0); // No RowAttachments
                command.writeByte(0); // No Campaign attachments
            }
            // Unlike the other methods, this one raises no event.
            return CallErrorCode(command);
        }
    }
}
