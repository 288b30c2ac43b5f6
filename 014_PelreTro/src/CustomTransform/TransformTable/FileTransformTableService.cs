/*
 * Serves one transform table from a local JSON file laid out like a getTable reply, in place of a
 * device. The constructor reads and deserializes the whole file once, and every method answers
 * from that cached response. IsSupported always returns true. The version check compares against
 * the file's apiVersion. ListTables yields a single entry with the file's id, and GetTable decodes
 * the base64 table only when asked for that id.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System;

namespace CustomTransform.TransformTable
{
    public class FileTransformTableService : ITransformTableService
    {
        private GetTableResponse response;
        public FileTransformTableService(string file)
        {
            response = JsonConvert.DeserializeObject<GetTableResponse>(File.ReadAllText(file));
        }

        public bool IsSupported()
        {
            return true;
        }

        public bool IsSupportedVersion(Version version)
        {
            return response.ApiVersion == version;
        }

        public IEnumerable<TableDescription> ListTables()
        {
            return new List<TableDescription>() { new TableDescription(response.Data.Id, "Transform from File") };
        }

        public byte[] GetTable(TableDescription tableDescription)
        {
            // Any id other than the one stored in the file is rejected, so callers should pass the
            // description returned by ListTables.
            if (tableDescription.Id != response.Data.Id)
            {
                throw new Exception("table not found");
            }
            return Convert.FromBase64String(response.Data.TableDataBase64);
        }
    }
}
