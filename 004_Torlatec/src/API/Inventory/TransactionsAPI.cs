/*
 * Sends change requests for single inventory transactions to the server and returns its ErrorCodes
 * result. Each method first checks that the entities it gets belong to the current company. It
 * then writes the transaction's item, date and line number into the stream from InitCall, adds its
 * own arguments and sends the stream with CallErrorCode. Argument checks throw before anything is
 * sent, so a mismatch never reaches the server.
 */
using Torlatec.Common;
using System;
using System.Threading.Tasks;
using Torlatec.API.Service;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.API.Inventory
{
    public class TransactionsAPI : BaseAPI
    {
        public TransactionsAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public TransactionsAPI(BaseAPI api) : base(api) { }


        /// <summary>
        /// Changes the primary warehouse and/or location of an inventory item.
        /// </summary>
        /// <param name="trans">An inventory transaction used to indentify the inventory transaction</param>
        /// <param name="NewWarehouse">A new warehouse. Assign null to not change current warehouse</param>
        /// <param name="NewLocation">A new location. Assign null to not change current location</param>
        /// <returns>ErrorCodes.Succes if changes else an errocode describing the problem</returns>
        public Task<ErrorCodes> ChangeStorage(InvTrans trans, InvWarehouse NewWarehouse, InvLocation NewLocation)
        {
            CheckCompany(trans);
            // Warehouse and location are optional, so only the non-null ones are company-checked.
            if (NewWarehouse != null)
                CheckCompany(NewWarehouse);
            if (NewLocation != null)
                CheckCompany(NewLocation);

            var strm = InitCall(new Guid(1050226472, (short)19771, (short)19560, 146, 180, 101, 250, 84, 46, 189, 110));
            Streaming.writeString(trans._Item, strm);
            Streaming.writeSmallDate(trans._Date, strm);
            strm.writeNum(trans._LineNumber);
            // The null-conditional passes a null string for a missing warehouse or location, which
            // is how "no change" is sent.
            Streaming.writeString(NewWarehouse?._Warehouse, strm);
            Streaming.writeString(NewLocation?._Location, strm);

            return base.CallErrorCode(strm);
        }

        /// <summary>
        /// Change Variant for a specific transaction.
        /// </summary>
        /// <param name="Variant1">Assign new variant to field Variant.</param>
        /// <param name="Variant5">Assign null to variant fields to not change variant.</param>
        public Task<ErrorCodes> ChangeVariant(InvTrans trans, String Variant1, String Variant2, String Variant3, String Variant4, String Variant5)
        {
            CheckCompany(trans);

            var strm = InitCall(new Guid(1605450183, (short)2812, (short)19453, 168, 86, 110, 178, 113, 64, 98, 44));
            Streaming.writeString(trans._Item, strm);
            Streaming.writeSmallDate(trans._Date, strm);
            strm.writeNum(trans._LineNumber);
            // ChangeVariant is the number of the highest non-null variant, and that many strings
            // are written, so a null below it is still sent. Example: Variant1 "Red", Variant3
            // "XL" and the rest null give 3, and Variant1, a null Variant2 and Variant3 are
            // written; all null gives 0, and nothing follows the count byte.
            int ChangeVariant;
            if (Variant5 != null) ChangeVariant = 5;
            else if (Variant4 != null) ChangeVariant = 4;
            else if (Variant3 != null) ChangeVariant = 3;
            else if (Variant2 != null) ChangeVariant = 2;
            else if (Variant1 != null) ChangeVariant = 1;
            else ChangeVariant = 0;
            strm.write((byte)ChangeVariant);
            // The nested checks write Variant1 up to the counted variant in order, matching the
            // count byte written just before.
            if (ChangeVariant >= 1)
            {
                Streaming.writeString(Variant1, strm);
                if (ChangeVariant >= 2)
                {
                    Streaming.writeString(Variant2, strm);
                    if (ChangeVariant >= 3)
                    {
                        Streaming.writeString(Variant3, strm);
                        if (ChangeVariant >= 4)
                        {
                            Streaming.writeString(Variant4, strm);
                            if (ChangeVariant >= 5)
                                Streaming.writeString(Variant5, strm);
                        }
                    }
                }
            }
            return base.CallErrorCode(strm);
        }

        /// <summary>
        /// Removes SerieBatch transaction from the trans transactions
        /// </summary>
        public Task<ErrorCodes> RemoveSerieBatch(InvTrans trans, InvSerieBatch SerieBatch)
        {
            CheckCompany(trans);
            CheckCompany(SerieBatch);
            // Plain string inequality is used, so item numbers must match exactly, including case.
            if (SerieBatch._Item != trans._Item)
                throw new Torlatec.API.Service.TorlatecException("Items are different");

            var strm = InitCall(new Guid(201270417, (short)6992, (short)16997, 144, 112, 185, 93, 65, 47, 83, 124));
            Streaming.writeString(trans._Item, strm);
            Streaming.writeSmallDate(trans._Date, strm);
            strm.writeNum(trans._LineNumber);
            strm.writeNum(SerieBatch.RowId);
            return base.CallErrorCode(strm);
        }

        /// <summary>
        /// Attach SerieBatch transaction to the trans transaction
        /// </summary>
        public Task<ErrorCodes> AttachSerieBatch(InvTrans trans, InvSerieBatch SerieBatch, double Qty)
        {
            CheckCompany(trans);
            CheckCompany(SerieBatch);
            if (SerieBatch._Item != trans._Item)
                throw new Torlatec.API.Service.TorlatecException("Items are different");

            var strm = InitCall(new Guid(1253395476, (short)9151, (short)19962, 134, 103, 233, 150, 31, 139, 125, 174));
            Streaming.writeString(trans._Item, strm);
            Streaming.writeSmallDate(trans._Date, strm);
            strm.writeNum(trans._LineNumber);
            strm.writeNum(SerieBatch.RowId);
            StreamingManager.writeDouble(Qty, strm);
            bool Subtract;
            // The six listed movement types fix Subtract directly. Any other type decides by the
            // sign of the quantity: _Qty -3 gives true, and 4 or 0 give false.
            switch ((InvMovementType)trans._MovementType)
            {
                case InvMovementType.Buy:
                case InvMovementType.AccumulatedCost:
                case InvMovementType.ProdOrderStarted:
                    Subtract = true;
                    break;
                case InvMovementType.Sale:
                case InvMovementType.Inventory:
                case InvMovementType.ProdOrderCompletion:
                    Subtract = false;
                    break;
                default:
                    Subtract = trans._Qty < 0d;
                    break;
            }
            strm.write(Subtract);
            return base.CallErrorCode(strm);
        }

        /// <summary>
        /// Marks an inventory transaction against another inventory transaction with the same item.
        /// </summary>
        public Task<ErrorCodes> MarkInvTransAgainstInvTrans(InvTrans ToMark, InvTrans Trans)
        {
            CheckCompany(ToMark);
            // Trans is optional. With null, only ToMark is checked, and a zero byte is sent where
            // the marking id would go.
            if (Trans != null)
            {
                CheckCompany(Trans);
                if (ToMark._Item != Trans._Item)
                    throw new TorlatecException("Lines does not have same item number");
            }
            var strm = InitCall(new Guid(657805980, (short)7332, (short)18711, 170, 154, 137, 179, 123, 10, 186, 223));
            strm.write(ToMark._Item);
            Streaming.writeSmallDate(ToMark._Date, strm);
            strm.writeNum(ToMark._LineNumber);
            if (Trans != null)
                strm.writeNum(Trans._MarkingId);
            else
                strm.writeByte0();

            return base.CallErrorCode(strm);
        }
    }
}
