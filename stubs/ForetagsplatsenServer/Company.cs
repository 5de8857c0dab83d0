// Stand-in for the Företagsplatsen web API: one company and the data kept for it in memory
// (fiscal years, charts of accounts, key-figure data, presets, comments and documents).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ForetagsplatsenServer
{
    public class Company
    {
        /// <summary>
        /// Document paths are answered below this root name, for example "root/a/b".
        /// </summary>
        private const string Root = "root";

        private static readonly string[] CommentTypes = { "KeyFigureComment" };

        public string Id;
        public string Agency;
        public string BusinessIdentityCode;
        public string Name;
        public readonly List<JObject> FiscalYears = new List<JObject>();
        public readonly Dictionary<string, JObject> ChartsOfAccounts = new Dictionary<string, JObject>();

        /// <summary>
        /// Key-figure data by fiscal year id.
        /// </summary>
        public readonly Dictionary<string, JArray> KeyFigureData = new Dictionary<string, JArray>();

        public readonly Dictionary<string, JObject> Presets = new Dictionary<string, JObject>();
        public readonly List<JObject> Comments = new List<JObject>();

        /// <summary>
        /// Files and folders by path, for example "/a/b" (no trailing slash).
        /// </summary>
        public readonly Dictionary<string, JObject> Documents = new Dictionary<string, JObject>();

        internal JObject Info()
        {
            return new JObject { ["id"] = Id, ["name"] = Name, ["businessIdentityCode"] = BusinessIdentityCode };
        }

        internal void AddFiscalYear(string start, string end, string chartOfAccountsId, string currency)
        {
            JObject year = FiscalYears.FirstOrDefault(x => (string)x["start"] == start && (string)x["end"] == end);
            if (year == null)
            {
                year = new JObject { ["id"] = Guid.NewGuid().ToString(), ["start"] = start, ["end"] = end };
                FiscalYears.Add(year);
            }
            if (chartOfAccountsId != null)
            {
                year["chartOfAccountsId"] = chartOfAccountsId;
            }
            if (currency != null)
            {
                year["currency"] = currency;
            }
        }

        /// <summary>
        /// Answers a request below Api/v2/Company/{id}/; null answers "204 No Content".
        /// </summary>
        internal JToken Route(Request r)
        {
            string[] a;
            if (r.Is("GET Api/v2/Company/*/ChartOfAccounts", out a))
            {
                return new JArray(ChartsOfAccounts.Values);
            }
            if (r.Is("POST Api/v2/Company/*/ChartOfAccounts", out a))
            {
                return Add(ChartsOfAccounts, r.Json(), "chart of accounts");
            }
            if (r.Is("PUT Api/v2/Company/*/ChartOfAccounts/*", out a))
            {
                return Replace(ChartsOfAccounts, a[1], r.Json(), "chart of accounts");
            }

            if (r.Is("GET Api/v2/Company/*/FiscalYear", out a))
            {
                return new JArray(FiscalYears);
            }
            if (r.Is("PUT Api/v2/Company/*/FiscalYear/*", out a))
            {
                JObject year = FiscalYear(a[1]);
                year.Merge(r.Json());
                year["id"] = a[1];
                return year;
            }
            if (r.Is("PUT Api/v2/Company/*/FiscalYear/*/KeyFigureData", out a))
            {
                FiscalYear(a[1]);
                return KeyFigureData[a[1]] = (JArray)r.JsonToken();
            }
            if (r.Is("GET Api/v2/Company/*/FiscalYear/*/KeyFigureData", out a))
            {
                FiscalYear(a[1]);
                return KeyFigureData.ContainsKey(a[1]) ? KeyFigureData[a[1]] : new JArray();
            }

            if (r.Is("GET Api/v2/Company/*/KeyFigurePreset/*", out a))
            {
                return Existing(Presets, a[1], "preset");
            }
            if (r.Is("POST Api/v2/Company/*/KeyFigurePreset", out a))
            {
                return Add(Presets, r.Json(), "preset");
            }
            if (r.Is("PUT Api/v2/Company/*/KeyFigurePreset/*", out a))
            {
                return Replace(Presets, a[1], r.Json(), "preset");
            }
            if (r.Is("DELETE Api/v2/Company/*/KeyFigurePreset/*", out a))
            {
                Existing(Presets, a[1], "preset");
                Presets.Remove(a[1]);
                return null;
            }

            if (r.Is("GET Api/v2/Company/*/Comment", out a))
            {
                return new JArray(Comments);
            }
            if (r.Is("POST Api/v2/Company/*/Comment", out a))
            {
                JObject comment = r.Json();
                if (string.IsNullOrEmpty((string)comment["id"]))
                {
                    comment["id"] = Guid.NewGuid().ToString();
                }
                comment["created"] = comment["lastModified"] = DateTime.Now.ToString("s");
                Comments.RemoveAll(x => (string)x["id"] == (string)comment["id"]);
                Comments.Add(comment);
                return comment;
            }
            if (r.Is("DELETE Api/v2/Company/*/Comment/*", out a))
            {
                // A comment type name deletes every comment of that type, an id the one comment.
                string key = a[1];
                int removed = Comments.RemoveAll(x => (string)x["id"] == key || (string)x["type"] == key);
                if (removed == 0 && !CommentTypes.Contains(key))
                {
                    throw Failure.NotFound("No comment " + key);
                }
                return null;
            }

            if (r.Is("GET Api/v2/Company/*/Document", out a))
            {
                return Tree("");
            }
            if (r.Is("POST Api/v2/Company/*/Document", out a))
            {
                return CreateDocument(r.Json());
            }
            if (r.Is("PUT Api/v2/Company/*/Document/*", out a))
            {
                JObject stored = Documents.Values.FirstOrDefault(x => (string)x["id"] == a[1]);
                if (stored == null)
                {
                    throw Failure.NotFound("No document " + a[1]);
                }
                stored["data"] = r.Json()["data"];
                return Echo(stored);
            }
            throw Failure.NotFound("No such resource: " + r.Path);
        }

        private JObject FiscalYear(string id)
        {
            JObject year = FiscalYears.FirstOrDefault(x => (string)x["id"] == id);
            if (year == null)
            {
                throw Failure.NotFound("No fiscal year " + id);
            }
            return year;
        }

        private static JObject Existing(Dictionary<string, JObject> items, string id, string what)
        {
            JObject item;
            if (!items.TryGetValue(id, out item))
            {
                throw Failure.NotFound("No " + what + " " + id);
            }
            return item;
        }

        private static JObject Add(Dictionary<string, JObject> items, JObject item, string what)
        {
            if (string.IsNullOrEmpty((string)item["id"]))
            {
                item["id"] = Guid.NewGuid().ToString();
            }
            if (items.ContainsKey((string)item["id"]))
            {
                throw Failure.Conflict("The " + what + " " + item["id"] + " exists already");
            }
            return items[(string)item["id"]] = item;
        }

        private static JObject Replace(Dictionary<string, JObject> items, string id, JObject item, string what)
        {
            Existing(items, id, what);
            item["id"] = id;
            return items[id] = item;
        }

        private static string Parent(string path)
        {
            return path.Substring(0, path.LastIndexOf('/'));
        }

        private static JObject Echo(JObject document)
        {
            var copy = (JObject)document.DeepClone();
            copy["path"] = Root + (string)document["path"];
            return copy;
        }

        /// <summary>
        /// The folder with everything below it; "" is the root.
        /// </summary>
        private JObject Tree(string folder)
        {
            JObject node = folder == "" ? new JObject { ["id"] = Root, ["type"] = "Folder", ["path"] = Root } : Echo(Documents[folder]);
            node["children"] = new JArray(Documents.Values.Where(x => Parent((string)x["path"]) == folder)
                .OrderBy(x => (string)x["path"], StringComparer.Ordinal)
                .Select(x => (string)x["type"] == "Folder" ? Tree((string)x["path"]) : Echo(x)));
            return node;
        }

        /// <summary>
        /// Creates a file or folder; missing parent folders are created with it, and a path that
        /// exists already is a conflict.
        /// </summary>
        private JObject CreateDocument(JObject document)
        {
            string path = "/" + ((string)document["path"] ?? "").Trim('/');
            if (path == "/")
            {
                throw new ArgumentException("A document needs a path.");
            }
            if (Documents.ContainsKey(path))
            {
                throw Failure.Conflict(path + " exists already");
            }
            AddFolder(Parent(path));
            document["id"] = Guid.NewGuid().ToString();
            document["path"] = path;
            document.Remove("children");
            Documents[path] = document;
            return Echo(document);
        }

        private void AddFolder(string path)
        {
            if (path == "" || Documents.ContainsKey(path))
            {
                return;
            }
            AddFolder(Parent(path));
            Documents[path] = new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["type"] = "Folder", ["path"] = path, ["created"] = DateTime.Now.ToString("s")
            };
        }
    }
}
