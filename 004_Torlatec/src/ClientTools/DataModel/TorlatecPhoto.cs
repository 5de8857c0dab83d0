/*
 * Loads an entity's photo attachment the first time Img is read. A copy from the company
 * attachment cache is used when one is found. Otherwise the photo is fetched from the service: in
 * async mode the owner is sent "Image" once it arrives, and in sync mode "ImageReport". The isSync
 * constructor flag fixes which mode is used. A fetch clears the item field before it starts, so
 * later reads return early and each instance fetches from the service at most once.
 */
using System;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class TorlatecPhoto
    {
        /// <summary>
        /// Holds the attachment row id found by the most recent cache lookup.
        /// </summary>
        public int _photo;
        private object _img;
        public object Img
        {
            get
            {
                if (_img != null)
                    return _img;
                // In async mode the first read can return null while the fetch runs; the owner's
                // "Image" notice prompts the binding to read again and pick up _img.
                if (_isSync)
                    _img = LoadSync();
                else
                    Load();
                return _img;
            }
            set
            {
                _img = value;
            }
        }

        TorlatecBaseEntity item;
        bool _isSync;
        public TorlatecPhoto(InvItemClient item, bool isSync = false)
        {
            this.item = item;
            _isSync = isSync;
        }

        public TorlatecPhoto(TorlatecBaseEntity item, bool isSync = false)
        {
            this.item = item;
            _isSync = isSync;
        }

        public void Load()
        {
            if (item == null)
                return;

            var comp = Company.Get(item.CompanyId);
            if (comp == null)
                return;

            var doc = new TableAddOnData();
            doc.SetMaster(item);
            var found = comp.AttachmentCacheGet(doc);
            _photo = doc._RowId;
            if (found)
            {
                // Data is preferred over the URL. When the cached entry has neither, item is
                // cleared so no further lookups happen.
                _img = (object)doc._Data ?? doc._Url;
                if (_img == null)
                    item = null;
            }
            else
            {
                // Without a session this returns while item is still set, so a later read can try
                // again.
                if (Torlatec.API.Service.Session.GlobalSession == null)
                    return;
                Load(doc, comp);
            }
        }

        async void Load(TableAddOnData doc, Company comp)
        {
            var item = this.item;
            if (item == null)
                return;
            // Clearing item before the await means a read made during the fetch does not start a
            // second fetch.
            this.item = null;
            await comp.AttachmentLoad(doc, null, true);
            _img = (object)doc._Data ?? doc._Url;
            if (_img != null)
            {
                if (item is InvItemClient)
                    ((InvItemClient)item).NotifyPropertyChanged("Image");
                else if (item is InvVariantDetailClient)
                    ((InvVariantDetailClient)item).NotifyPropertyChanged("Image");
            }
        }

        public object LoadSync()
        {
            if (item == null)
                return null;

            var comp = Company.Get(item.CompanyId);
            if (comp == null)
                return null;

            var doc = new TableAddOnData();
            doc.SetMaster(item);
            var found = comp.AttachmentCacheGet(doc);
            _photo = doc._RowId;
            if (found)
                _img = (object)doc._Data ?? doc._Url;
            else if (Torlatec.API.Service.Session.GlobalSession != null)
                return LoadSync(doc, comp);

            return _img;
        }

        Object LoadSync(TableAddOnData doc, Company comp)
        {
            var item = this.item;
            if (item == null)
                return null;
            this.item = null;
            // Blocks the caller until the attachment load completes.
            comp.AttachmentLoad(doc, null, true).GetAwaiter().GetResult();
            _img = (object)doc._Data ?? doc._Url;
            if (_img != null)
            {
                if (item is InvItemClient)
                    ((InvItemClient)item).NotifyPropertyChanged("ImageReport");
                else if (item is InvVariantDetailClient)
                    ((InvVariantDetailClient)item).NotifyPropertyChanged("ImageReport");
            }
            return _img;
        }
    }
}
