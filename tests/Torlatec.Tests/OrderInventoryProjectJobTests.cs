/*
 * Exercises order, invoice, CRM, inventory, production and project operations with xUnit. Each
 * server test opens its own company through Open and calls one API object. It asserts the returned
 * ErrorCodes, or that a call throws TorlatecException. Soon polls for caller objects that are
 * filled in after the returned task has finished. Other tests write records with the streaming
 * manager at a given client API version and read them back, to check which fields survive. The
 * only shared state is the constant Ok and the fixed Day.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torlatec.API.Crm;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.Inventory;
using Torlatec.API.Project;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using Xunit;
using DCInvoiceAPI = Torlatec.API.DebtorCreditor.InvoiceAPI;
using InvPostingAPI = Torlatec.API.Inventory.PostingAPI;
using InvReportAPI = Torlatec.API.Inventory.ReportAPI;
using PrInvoiceAPI = Torlatec.API.Project.InvoiceAPI;
using PrPostingAPI = TorlatecAPI.Project.API.PostingAPI;
using PrReportAPI = Torlatec.API.Project.ReportAPI;

namespace Torlatec.Tests
{
    /// <summary>
    /// Order, invoice, CRM, inventory and project jobs against the stand-in.
    /// </summary>
    public class OrderInventoryProjectJobTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Shorthand for the success code that every call result is compared with.
        /// </summary>
        const ErrorCodes Ok = ErrorCodes.Succeeded;
        /// <summary>
        /// One fixed day is used for all postings, budgets and rates, so date-based results do not
        /// depend on the clock.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>
        /// Taking the fixture makes xUnit create one ServerFixture for the whole class. It is not
        /// stored, because the helpers use its static members.
        /// </summary>
        public OrderInventoryProjectJobTests(ServerFixture f) { }

        /// <summary>
        /// Logs in, creates a company with the given name and asserts that creation succeeded. It
        /// then opens that company by the RowId that CreateCompany filled in. Each test passes its
        /// own name, so the data of one test does not reach another test's company. The project
        /// flag sets the company's Project option.
        /// </summary>
        static CrudAPI Open(string name, bool project = false)
        {
            var s = ServerFixture.LogIn();
            var comp = new CompanyClient { _Name = name, Project = project };
            Assert.Equal(Ok, s.CreateCompany(comp).Result);
            return new CrudAPI(s, s.OpenCompany(comp.RowId).Result);
        }

        /// <summary>
        /// Inserts the record, asserts success and returns the same instance. Callers can then use
        /// the inserted record inline, for example as a master for SetMaster.
        /// </summary>
        static T Row<T>(CrudAPI api, T rec) where T : class, TorlatecBaseEntity
        {
            Assert.Equal(Ok, api.Insert(rec).Result);
            return rec;
        }

        /// <summary>
        /// Each call is wrapped in a lambda, so it starts only when its turn comes. Because of
        /// .Result, each call finishes before the next starts. The first call that does not return
        /// Ok stops the rest through the failed assertion.
        /// </summary>
        static void AllOk(params Func<Task<ErrorCodes>>[] calls)
        {
            foreach (var call in calls)
                Assert.Equal(Ok, call().Result);
        }

        /// <summary>
        /// Assert.Throws only sees an exception thrown while call runs. A call that returns a task
        /// which faults later would not count as refused.
        /// </summary>
        static void Refused(Func<object> call)
        {
            Assert.Throws<TorlatecException>(() => { call(); });
        }

        /// <summary>
        /// These jobs update the caller's objects after the returned task has completed.
        /// </summary>
        static void Soon(Func<bool> done)
        {
            // Polls the condition for up to 5000 ms and fails the test if it never turns true.
            Assert.True(SpinWait.SpinUntil(done, 5000));
        }

        /// <summary>
        /// Creates an order with the given number, ties it to the debtor with SetMaster, then
        /// inserts it.
        /// </summary>
        static DebtorOrderClient Order(CrudAPI api, DebtorClient debtor, int no)
        {
            var order = new DebtorOrderClient { _OrderNumber = no };
            order.SetMaster(debtor);
            return Row(api, order);
        }

        /// <summary>
        /// Writes the records as they go to a client of that API version and reads them back.
        /// </summary>
        static T[] Sent<T>(int api, params T[] recs) where T : class, TorlatecStreamableEntity
        {
            // Sets the client API version on the writer, so the records are written in the layout
            // of that version. ToArray then reads them back at the same version.
            var w = StreamingManagerReuse.Create();
            w.ClientAPIVersion = api;
            w.ToStream(recs);
            return StreamingManager.ToArray(typeof(T), w.ToByteArrayAndExit(), api, 0).Cast<T>().ToArray();
        }

        [Fact]
        public void OrdersArePostedAndOnlyARealPostingDirtiesTheAccountCache()
        {
            // The debtor cache is loaded before any posting, so its IsUpdated flag shows whether a
            // posting marked it changed.
            var api = Open("Post A/S");
            var order = Order(api, Row(api, new DebtorClient { _Account = "100" }), 1);
            var cache = api.LoadCache(typeof(Debtor)).Result;
            var inv = new DCInvoiceAPI(api);
            // This call has no lines and passes true as the last argument. The next assertion
            // expects the cache to stay untouched.
            var res = inv.PostInvoice(order, null, Day, null, true).Result;
            Assert.Equal(Ok, res.ledgerRes.Err);
            Assert.False(cache.IsUpdated);
            // With one line and false as the last argument, the test expects the cache to be
            // marked updated.
            Assert.Equal(Ok, inv.PostInvoice(order, new[] { new DebtorOrderLineClient() }, Day, 7L, false).Result.ledgerRes.Err);
            Assert.True(cache.IsUpdated);
            Assert.Equal(Ok, inv.PostInvoicePDF(order, null, Day, 7L, true, CompanyLayoutType.Invoice).Result.ledgerRes.Err);
            // The parameter object carries the same order as the main order and as an additional
            // order. It posts through the same InvoiceAPI instance.
            var parms = new DCInvoiceAPI.InvoiceParameters { order = order, Date = Day, SendXML = true, AdditionalOrders = new[] { order } };
            Assert.Equal(Ok, parms.PostInvoice(inv).Result.ledgerRes.Err);
            // An order whose CompanyId is not that of the open company is expected to be refused
            // when the call is made.
            Refused(() => inv.PostInvoice(new DebtorOrderClient { CompanyId = 999999 }, null, Day, null, false));
        }

        [Fact]
        public void InvoicesAreSentMarkedAndFetched()
        {
            // The invoice is built in memory only. Send and mark are expected to succeed without
            // it being inserted.
            var inv = new DCInvoiceAPI(Open("Send A/S"));
            var invoice = new DebtorInvoiceClient { _DCAccount = "100", _Date = Day };
            AllOk(() => inv.SendInvoice(invoice, "a@b.dk", true), () => inv.MarkSendInvoice(invoice));
            // A one-byte answer is an error code, so no PDF comes back.
            Assert.Null(inv.GetInvoicePdf(invoice).Result);
            // LastError stays Ok, which shows that the null PDF is not reported as a failure.
            Assert.Equal(Ok, inv.LastError);
        }

        [Fact]
        public void InvoiceLookupsAndMaintenance()
        {
            // The company is empty, so the lookups below find nothing.
            var inv = new DCInvoiceAPI(Open("Lookup A/S"));
            var invoice = new DebtorInvoiceClient { _DCAccount = "100", _Date = Day };
            // Null with no error is the expected result of a search that finds no open invoice.
            Assert.Null(inv.SearchOpenInvoice(GLJournalAccountType.Debtor, 17L).Result);
            Assert.Null(inv.GetInvoiceLines(invoice, new InvTransClient()).Result);
            // An empty cost list on a creditor invoice is accepted.
            Assert.Equal(Ok, inv.InvoiceAddCost(new CreditorInvoiceClient(), new CreditorOrderCostLine[0]).Result);
            // Without a reply the message is not read.
            Assert.Equal(ErrorCodes.Cannot_GetTable, inv.GetMessage(new DebtorMessage(), Language.da, default(DebtorEmailType)).Result);
            // Costs are added to creditor invoices only.
            Refused(() => inv.InvoiceAddCost(invoice, new CreditorOrderCostLine[0]));
        }

        [Fact]
        public void OrderOperations()
        {
            // This test builds one debtor with two orders, an offer and one inserted line on the
            // first order.
            var api = Open("Orders A/S");
            var debtor = Row(api, new DebtorClient { _Account = "100" });
            DebtorOrderClient o1 = Order(api, debtor, 1), o2 = Order(api, debtor, 2);
            var offer = new DebtorOfferClient();
            offer.SetMaster(debtor);
            var line = new DebtorOrderLineClient { _Item = "A" };
            line.SetMaster(o1);
            Row(api, line);
            var ord = new OrderAPI(api);
            // The offer is inserted inside its lambda, so it exists only after the join and the
            // line move have run. The inventory transaction carries the same item as the line,
            // with Qty -4 and a cost value of 5000 cents.
            AllOk(() => ord.JoinTwoOrders(o1, o2), () => ord.MoveOrderLine(line, o2), () => ord.ConvertOfferToOrder(Row(api, offer), true),
                () => ord.CreateOrderFromOrder(o1, new DebtorOrderClient(), "100", false, true),
                () => ord.MarkedOrderLineAgainstInvTrans(line, new InvTransClient { _Item = "A", _Qty = -4, _CostValueCent = 5000 }), () => ord.Approve(o1));
            // Converting the offer does not write a related order number back onto the caller's
            // offer.
            Assert.Equal(0, offer._RelatedOrder);
            // Approve's task finishing is not enough: the approval flag and date show up on o1 a
            // little later.
            Soon(() => o1._Approved && o1._ApprovedDate != DateTime.MinValue);
            // Refused because o1 is an order, not an offer.
            Refused(() => ord.ConvertOfferToOrder(o1));
            // Refused because the second argument is an offer, not an order.
            Refused(() => ord.JoinTwoOrders(o1, offer));
            // Refused because the transaction's item B does not match the line's item A.
            Refused(() => ord.MarkedOrderLineAgainstInvTrans(line, new InvTransClient { _Item = "B" }));

            // A margin set on a line of several units is the margin of the whole line, as read.
            var priced = new DebtorOrderLineClient { _Qty = 4, _CostPrice = 60 };
            // The line gets a master order before the margin is set.
            priced.SetMaster(o1);
            // Trace: cost is 4 x 60 = 240, and adding the margin of 160 gives 400. Spread over 4
            // units, that is a price of 100, while Margin still reads back 160.
            priced.Margin = 160;
            Assert.Equal((100d, 160d), (priced.Price, priced.Margin));
            // An order number without an order unlinks the line from its former order.
            priced.OrderNumber = "99";
            // The line was linked to o1 by SetMaster before this.
            Assert.Equal(0, priced.OrderRowId);
        }

        [Fact]
        public void DeliveryNoteLinesKeepWarehouseDiscountVariantsAndBatches()
        {
            // Written and read at the current API version. The three lines test full, partial and
            // bare records together.
            var lines = Sent(APIVersion.CurrentVersion,
                new DebtorDeliveryNoteLine { _Item = "A", _Warehouse = "W1", _Location = "L1", _DiscountPct = 10, _Variant1 = "Red", _Variant2 = "XL", _LineNumber = 1 },
                new DebtorDeliveryNoteLine { _Item = "A", _Warehouse = "W1", _Location = "L1", _DiscountPct = 10, _Variant1 = "Blue", _LineNumber = 2,
                    InvoiceSerieBatchLst = new[] { new InvSerieBatchClient { _Number = "S1" } } },
                new DebtorDeliveryNoteLine { _Item = "B", _LineNumber = 3 });
            // The first line keeps warehouse, location, discount and both variants.
            Assert.Equal(new object[] { "W1", "L1", 10d, "Red", "XL" }, new object[] { lines[0]._Warehouse, lines[0]._Location, lines[0]._DiscountPct, lines[0]._Variant1, lines[0]._Variant2 });
            // The second line had no Variant2, so it reads back null. Its serial/batch list comes
            // back as the single number S1.
            Assert.Equal(new object[] { "Blue", null, "S1" }, new object[] { lines[1]._Variant1, lines[1]._Variant2, lines[1]._SerieBatchNumbers.Single() });
            // The bare third line reads back item and line number, with no variant.
            Assert.Equal(new object[] { "B", 3, null }, new object[] { lines[2]._Item, lines[2]._LineNumber, lines[2]._Variant1 });
        }

        [Fact]
        public void OrderRecordsReadBackForOlderClients()
        {
            // The assertions check the second record, because it is read correctly only if the
            // reader stays aligned after the first record's extra fields.
            Assert.Equal("G", Sent(76, new CreditorOrderCost { _Code = "F", _Amount = 5 }, new CreditorOrderCost { _Code = "G" })[1]._Code);
            Assert.Equal("G", Sent(76, new CreditorOrderCostLine { _CostGroup = "F", _Item = "I" }, new CreditorOrderCostLine { _CostGroup = "G" })[1]._CostGroup);
            // Version 84 is used for debtor groups.
            Assert.Equal("G2", Sent(84, new DebtorGroup { _Group = "G1", _PaymentFee = 5, _InvoiceSerie = "S" }, new DebtorGroup { _Group = "G2" })[1]._Group);
            var lines = Sent(76, new DebtorOrderLine { _Item = "A", _Variant1 = "Red", _Variant2 = "XL", _Qty = 2 }, new DebtorOrderLine { _Item = "B", _Qty = 3 });
            // Variants of the first line, and item and quantity of the second, survive at version
            // 76.
            Assert.Equal(new object[] { "Red", "XL", "B", 3d }, new object[] { lines[0]._Variant1, lines[0]._Variant2, lines[1]._Item, lines[1]._Qty });
            Assert.Equal(25d, Sent(87, new DebtorInvoice { _VatPct = 25 })[0]._VatPct);
            Assert.Equal("D1", Sent(73, new DebtorPaymentFormat { _Format = "F", _CredDirectDebitId = "D1" })[0]._CredDirectDebitId);
            // The open-transaction record carries a nested transaction, which is expected to come
            // back with its account and amount.
            var open = Sent(70, new DebtorTransOpen { _VatAmount = 5, Trans = new DebtorTrans { _Account = "100", _Amount = 10 } })[0];
            Assert.Equal(new object[] { "100", 10d }, new object[] { open.Trans._Account, open.Trans._Amount });
        }

        [Fact]
        public void ReloadedOrdersAndInvoicesDropOldValues()
        {
            // The order and invoice start with values that the streamed records do not contain.
            var order = new DebtorOrderClient { _Currency = Currencies.USD, _ExchangeRate = 7, _Prospect = 5, _ApprovedDate = Day };
            var invoice = new DebtorInvoiceClient { _PackNote = 9, _ReferenceNumber = "R", _NoEndDiscountAmount = 3 };
            var w = StreamingManagerReuse.Create();
            // The stream holds an order that has only its number set and an invoice that has only
            // its number set.
            w.ToStream(new TorlatecStreamableEntity[] { new DebtorOrderClient { _OrderNumber = 2 }, new DebtorInvoiceClient { _InvoiceNumber = 4 } });
            var r = StreamingManagerReuse.Create(w.ToByteArrayAndExit(), 0);
            // The number read here is discarded, and the two records are then read into the
            // existing objects in the order they were written.
            r.readNum();
            r.ToObject(order);
            r.ToObject(invoice);
            // The reader is released before the assertions.
            r.Release();
            // Reading into an existing object resets the fields the record did not carry. USD, 7,
            // 5 and Day are all expected to go back to their defaults.
            Assert.Equal(new object[] { 2, (Currencies)0, 0d, 0, DateTime.MinValue }, new object[] { order._OrderNumber, order._Currency, order._ExchangeRate, order._Prospect, order._ApprovedDate });
            // The invoice likewise keeps only its number 4 and loses pack note, reference and
            // end-discount amount.
            Assert.Equal(new object[] { 4L, 0, null, 0d }, new object[] { invoice._InvoiceNumber, invoice._PackNote, invoice._ReferenceNumber, invoice._NoEndDiscountAmount });
        }

        [Fact]
        public void AccountsAreMergedAndLinked()
        {
            var api = Open("Merge A/S");
            var m = new MaintableAPI(api);
            var debtor = Row(api, new DebtorClient { _Account = "100" });
            var creditor = Row(api, new CreditorClient { _Account = "200" });
            // Debtor 101 is joined into 100, then all entries are settled. Creditor 200 is then
            // merged with debtor 100.
            AllOk(() => m.JoinTwoAccounts(Row(api, new DebtorClient { _Account = "101" }), debtor), () => m.SettleAllAfterConversion(),
                () => m.MergeCreditorWithDebtor(creditor, debtor));
            // After the merge, each account is expected to point at the other through _D2CAccount
            // once the update reaches the caller's objects.
            Soon(() => debtor._D2CAccount == "200" && creditor._D2CAccount == "100");
            // Joining a debtor with a creditor is refused when called.
            Refused(() => m.JoinTwoAccounts(debtor, creditor));
        }

        [Fact]
        public void CrmCampaignsAndProspects()
        {
            var api = Open("Crm A/S");
            var crm = new CrmAPI(api);
            var campaign = Row(api, new CrmCampaignClient());
            // The campaign member is not inserted and refers to DC row id 5 only. The prospect is
            // inserted inside its lambda, just before conversion.
            AllOk(() => crm.CreateFollowUpMembers(campaign, new CrmFollowUpClient()), () => crm.SendMail(new CompanySMTPClient(), new[] { new CrmCampaignMemberClient { _DCRowId = 5 } }),
                () => crm.ConvertToDebtor(Row(api, new CrmProspectClient()), new DebtorClient { _Account = "300" }));
        }

        [Fact]
        public void ItemsWarehousesAndLocationsAreMerged()
        {
            var inv = new InventoryAPI(Open("Items A/S"));
            // A location of W1 is joined into warehouse W2, then BOM prices are recalculated for
            // the listed ids 1 and 2.
            AllOk(() => inv.JoinTwoLocations(new InvLocationClient { _Warehouse = "W1", _Location = "L1" }, new InvWarehouseClient { _Warehouse = "W2" }),
                () => inv.RecalculateBOMPrices(true, false, true, false, new System.Collections.Generic.List<int> { 1, 2 }));
        }

        [Fact]
        public void InventoryJournalsArePosted()
        {
            var api = Open("Stock A/S");
            var post = new InvPostingAPI(api);
            // The journal is inserted. The posted-journal object is only built in memory.
            var journal = Row(api, new InvJournalClient { _Journal = "J" });
            var posted = new InvJournalPostedClient();
            // DateTime.MinValue is passed as the date.
            Assert.Equal(Ok, post.PostJournal(journal, DateTime.MinValue, "t", null, null, 0, true, new GLTransClient(), 0).Result.Err);
            Assert.Equal(Ok, post.DeletePostedJournal(posted, "wrong").Result);
            // Deleting stamps the caller's posted journal with the logged-in user and the comment,
            // after the task has finished.
            Soon(() => posted._DeletedBy == ServerFixture.User && posted._Comment == "wrong");
        }

        [Fact]
        public void ProductionOrders()
        {
            var prod = new ProductionAPI(Open("Production A/S"));
            var order = new ProductionOrderClient();
            var posted = new ProductionPostedClient { _Item = "A" };
            // Reporting an empty production order as finished is expected to succeed.
            Assert.Equal(Ok, prod.ReportAsFinished(order, DateTime.MinValue, "t", null, null, 0, true, null, 0, null).Result.Err);
            // A new production is created from the posted one for quantity 2, with the Register
            // option.
            Assert.Equal(Ok, prod.CreateProductionFromProduction(posted, order, 2, StorageRegister.Register).Result);
        }

        [Fact]
        public void SingleInventoryTransactionsAreChanged()
        {
            // None of these transactions or batches is inserted.
            var tr = new TransactionsAPI(Open("Trans A/S"));
            var trans = new InvTransClient { _Item = "A", _Date = Day, _LineNumber = 3, _Qty = -1 };
            var batch = new InvSerieBatchClient { _Item = "A" };
            var other = new InvTransClient { _Item = "B" };
            // Changes Variant1 of the transaction to Red, then attaches the batch of the same item
            // A with quantity 1.
            AllOk(() => tr.ChangeVariant(trans, null, "Red", null, null, null), () => tr.AttachSerieBatch(trans, batch, 1));
            // The batch belongs to item A and the transaction to item B, so the attach is refused.
            Refused(() => tr.AttachSerieBatch(other, batch, 1));
            // Marking a transaction of item A against one of item B is refused.
            Refused(() => tr.MarkInvTransAgainstInvTrans(trans, other));
        }

        [Fact]
        public void InventoryStatisticsAndLookups()
        {
            var api = Open("Stat A/S");
            var rep = new InvReportAPI(api);
            var trans = new InvTransClient { _Item = "A" };
            // The lookups run on an empty company with one inserted item, and each is expected to
            // find nothing.
            Assert.Null(rep.ItemStatDate(new Statistick(), Day, Day, Row(api, new InvItemClient { _Item = "A" })).Result);
            Assert.Null(rep.GetInvTrans(trans, Day, Day, "A", "Z").Result);
            Assert.Equal(0, rep.GetItemFromSerialNumber("S1").Result);
            Assert.Null(rep.GetSeriaBatchInBOM(trans, new InvSerieBatchClient()).Result);
            // LastError stays Ok, so the nulls above mean no data rather than failure.
            Assert.Equal(Ok, rep.LastError);
            // GetInvTrans sorts by item (ignoring case), date and line number.
            var rows = new[] { new InvTransClient { _Item = "b" }, new InvTransClient { _Item = "A", _LineNumber = 2 }, new InvTransClient { _Item = "a", _LineNumber = 1 } };
            // Trace: "a" and "A" compare equal when case is ignored, and both have the default
            // date. Line number 1 then puts "a" before "A", and "b" sorts last.
            Array.Sort(rows, new InvTransDateSort());
            Assert.Equal(new[] { "a", "A", "b" }, rows.Select(t => t._Item));
        }

        static T[] SentToOldClient<T>(int apiVersion, params T[] rows) where T : class, TorlatecStreamableEntity
        {
            var w = StreamingManagerReuse.Create();
            w.ClientAPIVersion = apiVersion;
            w.ToStream(rows);
            // A direct cast rather than Cast<T>: the array returned for typeof(T) is expected to
            // already be a T[].
            return (T[])StreamingManager.ToArray(typeof(T), w.ToByteArrayAndExit(), apiVersion, 0);
        }

        [Fact]
        public void InventoryRowsReadBackForOlderClients()
        {
            // Version 70 is used for inventory transactions. The second record checks that the
            // reader stays aligned after the first.
            var trans = SentToOldClient(70, new InvTransClient { _Item = "A", _Variant1 = "Red", _Qty = 3 }, new InvTransClient { _Item = "B", _Qty = 4 });
            Assert.Equal(new object[] { "Red", 3d, "B", 4d }, new object[] { trans[0]._Variant1, trans[0]._Qty, trans[1]._Item, trans[1]._Qty });
            // Weight of an item survives at version 80.
            Assert.Equal(2.5, SentToOldClient(80, new InvItem { _Item = "A", _Weight = 2.5 })[0]._Weight);
            Assert.Equal(7d, SentToOldClient(76, new InvSerieBatch { _Item = "A", _QtyInitial = 7 })[0]._QtyInitial);
            // The second storage row adds a warehouse, and its item, warehouse and quantity must
            // read back intact.
            var storage = SentToOldClient(80, new InvItemStorage { _Item = "A", _Qty = 1 }, new InvItemStorage { _Item = "A", _Warehouse = "W", _Qty = 2 });
            Assert.Equal(new object[] { "A", "W", 2d }, new object[] { storage[1]._Item, storage[1]._Warehouse, storage[1]._Qty });
        }

        [Fact]
        public void EndDiscountIsTakenOffTheLineAmount()
        {
            // Trace: 100 x 2 = 200, and 10 percent end discount leaves 180 as the net amount.
            Assert.Equal(180d, new InvTransClient { _Price = 100, _Qty = 2, _EndDiscountPct = 10 }._AmountNet);
        }

        [Fact]
        public void LoadsThatTheServerFailsEndAndCanBeRetried()
        {
            QueryAPI api;
            // A separate server is started with the fixture's user. The using block stops it again
            // once the company has been opened.
            using (var gone = TorlatecServer.StandIn.Start(ServerFixture.User, ServerFixture.Password))
            {
                var was = Environment.GetEnvironmentVariable("TORLATEC_SERVER");
                // Open is redirected to the short-lived server through this environment variable.
                // The finally restores the previous value, so later tests are not redirected.
                Environment.SetEnvironmentVariable("TORLATEC_SERVER", gone.Server);
                try { api = Open("Gone A/S"); }
                finally { Environment.SetEnvironmentVariable("TORLATEC_SERVER", was); }
            }
            // These objects start their loads through an API whose server has already stopped.
            var prices = new DebtorPriceListClient();
            var warehouse = new InvWarehouseClient();
            var variant = new InvStandardVariantClient();
            var project = new ProjectClient();
            foreach (var load in new Task[] { prices.LoadPrices(api), warehouse.LoadLocations(api), variant.LoadCombinations(api), project.LoadCategories(api), project.LoadTasks(api) })
            {
                // The continuation returns whether the load faulted. Waiting on it does not
                // rethrow the load's exception, as waiting on the load itself would.
                var faulted = load.ContinueWith(t => t.IsFaulted);
                Assert.True(faulted.Wait(10000) && faulted.Result);
            }
            // After a failed load, no object is left in its loading state, so the load can be
            // started again.
            Assert.False(prices.IsLoading() || warehouse.IsLoading() || variant.IsLoading() || project.IsLoading() || project.IsLoadingTask());
        }

        [Fact]
        public void ProjectBudgets()
        {
            var api = Open("Budget A/S");
            var b = new BudgetAPI(api);
            var projects = new[] { new ProjectClient { _Number = "P1" } };
            // A budget for employee E1 over the single project P1, followed by a budget created
            // through the project report API for the same day and project.
            AllOk(() => b.CreateBudget(Day, Day, "E1", null, null, "G", 1, "B", null, false, true, projects),
                () => new PrReportAPI(api).ProjectBudgetCreate(1, Day, Day, "G", null, "P1", null));
            // The margin of a budget line is that of the whole line, read or set.
            var line = new ProjectBudgetLineClient { _Qty = 3, _CostPrice = 8, Margin = 6 };
            Assert.Equal((10d, 6d), (line.SalesPrice, line.Margin));
        }

        [Fact]
        public void ProjectInvoicing()
        {
            var api = Open("PrInvoice A/S");
            var inv = new PrInvoiceAPI(api);
            var project = Row(api, new ProjectClient { _Number = "P1" });
            var order = new DebtorOrderClient { _OrderNumber = 4 };
            // Only the first transaction is sent to order 4. The second has no order number.
            var lines = new[] { new ProjectTransClient { _Project = "P1", _LineNumber = 1, _SendToOrder = 4 }, new ProjectTransClient { _Project = "P1", _LineNumber = 2 } };
            // Posts an invoice for project P1 with both transactions on the fixed day.
            Assert.Equal(Ok, inv.PostInvoice(project, lines, Day, true, Day, Day, "C", null, null, false, false, CompanyLayoutType.Invoice, null, false, new GLTransClient(), null).Result.ledgerRes.Err);
            // The same transaction array is passed as both lists when regenerating the order.
            AllOk(() => inv.MarkAsInvoiced(project, lines), () => inv.RegenerateOrderFromProject(order, lines, lines));
            // With no further transactions, the lookup returns null.
            Assert.Null(inv.GetTransNotOnOrder(order, Day, Day, new ProjectTransClient()).Result);
        }

        [Fact]
        public void ProjectJournalsArePosted()
        {
            // Journal and posted journal are built in memory only.
            var post = new PrPostingAPI(Open("PrPost A/S"));
            var journal = new PrJournal { _Journal = "J" };
            var posted = new PrJournalPosted();
            // Checking the journal is expected to succeed without posting it.
            Assert.Equal(Ok, post.CheckJournal(journal, Day, true, new GLTransClient(), 0).Result.Err);
            // WIP is posted for one transaction of project P1.
            Assert.Equal(Ok, post.PostWIP(new[] { new ProjectTransClient { _Project = "P1" } }, true, "S", "T", Day, "c", false, null).Result.Err);
            Assert.Null(post.GenerateInvoiceBase(new ProjectTransSumClient(), "P1", Day, Day).Result);
            Assert.Equal(Ok, post.DeletePostedJournal(posted, "wrong").Result);
            // As with inventory journals, the user and comment appear on the caller's object after
            // the task finishes.
            Soon(() => posted._DeletedBy == ServerFixture.User && posted._Comment == "wrong");
        }

        [Fact]
        public void ProjectTotals()
        {
            var api = Open("PrTotals A/S");
            var rep = new PrReportAPI(api);
            // Totals over the project range P1 to P9 are empty in a new company.
            Assert.Null(rep.ProjectCatType(new ProjectTotals(), Day, Day, "P1", "P9").Result);
            Assert.Null(rep.ProjectCategory(new ProjectTotals(), Row(api, new ProjectClient { _Number = "P1" })).Result);
            // LastError stays Ok, so the nulls mean empty results.
            Assert.Equal(Ok, rep.LastError);
        }

        static T[] ReadBack<T>(int clientApi, params T[] recs) where T : TorlatecStreamableEntity
        {
            var w = StreamingManagerReuse.Create();
            w.ClientAPIVersion = clientApi;
            w.ToStream(recs.Cast<TorlatecStreamableEntity>());
            // ReadBack differs from Sent in passing 1 as the last ToArray argument. It also casts
            // the records for ToStream, because T is not limited to classes.
            return StreamingManager.ToArray(typeof(T), w.ToByteArrayAndExit(), clientApi, 1).Cast<T>().ToArray();
        }

        [Fact]
        public void ProjectRecordsReadBackAsWrittenForOlderClients()
        {
            // Version 60 is used for project journal lines.
            var jl = ReadBack(60, new PrJournalLine { _Qty = 2.5, _Variant1 = "V1", _Project = "P1", _Employee = "E1" })[0];
            Assert.Equal(new object[] { 2.5, "V1", "P1", "E1" }, new object[] { jl._Qty, jl._Variant1, jl._Project, jl._Employee });
            var posted = ReadBack(60, new PrJournalPosted { _ReferenceId = "R1", _NumberSerie = "S1" })[0];
            Assert.Equal(new[] { "R1", "S1" }, new[] { posted._ReferenceId, posted._NumberSerie });

            var trans = ReadBack(70, new ProjectTrans { _LineNumber = 1, _Qty = 2, _Variant1 = "V1", _Task = "T1", _WorkSpace = "W1", _Project = "P1" },
                new ProjectTrans { _LineNumber = 2, _Qty = 3, _Variant1 = "V1", _WorkSpace = "W2", _Project = "P1" });
            // The second transaction had no task, so it reads back null, while its workspace and
            // project survive.
            Assert.Equal(new object[] { 2d, "V1", "T1", "W1", 3d, null, "W2", "P1" }, new object[] { trans[0]._Qty, trans[0]._Variant1, trans[0]._Task, trans[0]._WorkSpace, trans[1]._Qty, trans[1]._Task, trans[1]._WorkSpace, trans[1]._Project });
            // A transaction sent to an order still reads back project and employee at version 60.
            var sent = ReadBack(60, new ProjectTrans { _LineNumber = 1, _SendToOrder = 4, _Project = "P1", _Employee = "E1" })[0];
            Assert.Equal(new[] { "P1", "E1" }, new[] { sent._Project, sent._Employee });

            var budget = ReadBack(70, new ProjectBudgetLine { _Variant1 = "V1", _Employee = "E1", _Qty = 2.5, _Text = "x" })[0];
            Assert.Equal(new object[] { "V1", "E1", 2.5, "x" }, new object[] { budget._Variant1, budget._Employee, budget._Qty, budget._Text });
            var sum = ReadBack(70, new ProjectBudgetCategorySum { _Qty = 5, _Project = "P1" })[0];
            Assert.Equal(new object[] { 5d, "P1" }, new object[] { sum._Qty, sum._Project });

            // Two identical time-sheet lines at version 88 must both read back their task.
            var tm = ReadBack(88, new TMJournalLine { _Task = "T1", _Employee = "E1" }, new TMJournalLine { _Task = "T1", _Employee = "E1" });
            Assert.Equal(new[] { "T1", "T1" }, tm.Select(l => l._Task));

            var pr = ReadBack(70, new Project { _Number = "P1", _Name = "N", _Email = "e@x", _Requisition = "R1", _OurRef = "O1" })[0];
            // At version 70, name, email and requisition survive, and the test expects _OurRef to
            // come back null.
            Assert.Equal(new[] { "N", "e@x", "R1", null }, new[] { pr._Name, pr._Email, pr._Requisition, pr._OurRef });
        }

        static EmpPayrollCategoryEmployeeClient Rate(Employee e, string cat, string project, string dc, double sales, double cost, DateTime from)
        {
            // Builds one row of the employee's rate matrix: category, optional project and debtor,
            // prices and first valid day. It ties the row to the employee and leaves inserting to
            // the caller.
            var r = new EmpPayrollCategoryEmployeeClient { _PayrollCategory = cat, _Project = project, _DCAccount = dc, _SalesPrice = sales, _CostPrice = cost, _ValidFrom = from };
            r.SetMaster(e);
            return r;
        }

        [Fact]
        public void EmployeePricesComeFromTheRateMatrix()
        {
            // The company is created with the project option set.
            var api = Open("Prices A/S", true);
            // Category Normal carries sales 500 and rate 300. Default carries no prices.
            Assert.Equal(Ok, api.Insert(new[] { new EmpPayrollCategoryClient { _Number = "Default" }, new EmpPayrollCategoryClient { _Number = "Normal", _SalesPrice = 500, _Rate = 300 } }).Result);
            // P1 belongs to debtor D1. P2 has its own sales price of 900.
            Assert.Equal(Ok, api.Insert(new[] { new ProjectClient { _Number = "P1", _DCAccount = "D1" }, new ProjectClient { _Number = "P2", _SalesPrice = 900 } }).Result);
            var emp = Row(api, new EmployeeClient { _Number = "E1", _SalesPrice = 100, _CostPrice = 50 });
            // A generic rate, a default category rate for the project's debtor, a generic default
            // category rate that never beats the generic rate, and a rate for project P1 that is
            // valid from the next day.
            var dc = Rate(emp, "Default", null, "D1", 700, 0, DateTime.MinValue);
            // The debtor-specific rate also carries dimension 1, which is expected to reach the
            // priced line.
            dc._Dim1 = "X";
            Assert.Equal(Ok, api.Insert(new[] { Rate(emp, "Normal", null, null, 600, 400, DateTime.MinValue), dc, Rate(emp, "Default", null, null, 200, 150, DateTime.MinValue), Rate(emp, "Normal", "P1", null, 800, 350, Day.AddDays(1)) }).Result);

            var prices = new FindPricesEmpl(emp, api);
            var line = new ProjectJournalLineClient { _Employee = "E1", _PayrollCategory = "Normal", _Project = "P1", _Date = Day };
            prices.GetEmployeePrice(line).Wait();
            // On the fixed day the P1 rate is not yet valid. The expected sales price 700 and
            // dimension X match the Default rate for debtor D1, and the expected cost is 300.
            Assert.Equal(new object[] { 700d, 300d, "X" }, new object[] { line.SalesPrice, line.CostPrice, line.Dimension1 });
            var budget = new ProjectBudgetLineClient { _Employee = "E1", _PayrollCategory = "Normal", _Project = "P2", _Date = Day };
            prices.GetEmployeePrice(budget).Wait();
            // For P2 the expected sales price is the project's 900, and the cost is the generic
            // Normal rate's 400.
            Assert.Equal(new[] { 900d, 400d }, new[] { budget.SalesPrice, budget.CostPrice });

            // Time sheets are priced per day; a line that is not invoiceable gets no sales price.
            TMJournalLineClient Week(bool invoiceable) => new TMJournalLineClient { _Project = "P1", _PayrollCategory = "Normal", _Date = Day, _Day1 = 8, _Day2 = 8, _Invoiceable = invoiceable };
            var tm = new[] { Week(true), Week(false) };
            // The employee is passed in again before the time-sheet lines are priced.
            prices.EmployeeChanged(emp).Wait();
            prices.GetEmployeePrice(tm).Wait();
            // Day 1 gets 700 and 300, as the journal line did. Day 2 gets the P1 rate's 800 and
            // 350, which is valid from the day after Day. Day 3 has no hours and gets 0, and the
            // non-invoiceable line gets no sales price.
            Assert.Equal(new[] { 700d, 300d, 800d, 350d, 0d, 0d }, new[] { tm[0].SalesPriceDay1, tm[0].CostPriceDay1, tm[0].SalesPriceDay2, tm[0].CostPriceDay2, tm[0].SalesPriceDay3, tm[1].SalesPriceDay2 });
        }
    }
}
