/*
 * Caches an account's contacts on disk in batches. Enqueue collects batches in memory, and Flush
 * writes each one as a numbered JSON file and empties the pending list. LoadBatches reads the
 * files back in name order and hands each list to the caller's callback. Clear drops both the
 * pending batches and the whole folder. Nothing reaches disk until Flush is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaRio.Infrastructure;
using GalsaRio.OutlookLogics.Models;
using Newtonsoft.Json;

namespace GalsaRio.OutlookLogics.Caching
{
    /// <summary>
    /// Keeps one account's contacts as JSON files, one a batch, in a folder of the account under
    /// the cache root.
    /// </summary>
    public class JsonFileContactsCacheProvider
    {
        private readonly string _folder;
        private readonly List<KeyValuePair<int, List<ContactModel>>> _pending = new List<KeyValuePair<int, List<ContactModel>>>();

        public JsonFileContactsCacheProvider(string cacheRoot, string accountId)
        {
            // A null account id is treated as empty rather than throwing.
            _folder = Path.Combine(cacheRoot, (accountId ?? string.Empty).LegalFileName());
        }

        /// <summary>
        /// Posts each stored batch in batch order; false when there was none.
        /// </summary>
        public bool LoadBatches(Action<IEnumerable<ContactModel>> poster)
        {
            if (!Directory.Exists(_folder))
            {
                return false;
            }

            // Ordinal order matches batch order because Flush pads the index to six digits:
            // batch-000002.json sorts before batch-000010.json.
            var files = Directory.GetFiles(_folder, "batch-*.json").OrderBy(x => x, StringComparer.Ordinal).ToList();
            foreach (var file in files)
            {
                poster(JsonConvert.DeserializeObject<List<ContactModel>>(File.ReadAllText(file)));
            }

            return files.Count > 0;
        }

        public void Clear()
        {
            _pending.Clear();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        public void Enqueue(IEnumerable<ContactModel> contacts, int batchIndex)
        {
            // The contacts are copied into a list now, so later changes to the source sequence do
            // not reach the cache.
            _pending.Add(new KeyValuePair<int, List<ContactModel>>(batchIndex, contacts.ToList()));
        }

        public void Flush()
        {
            _folder.EnsureDirectory();
            foreach (var batch in _pending)
            {
                // A batch index already on disk is overwritten. Files with other indices stay
                // until Clear.
                File.WriteAllText(Path.Combine(_folder, $"batch-{batch.Key:D6}.json"), JsonConvert.SerializeObject(batch.Value));
            }

            _pending.Clear();
        }
    }
}
