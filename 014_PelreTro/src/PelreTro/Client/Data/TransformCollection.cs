using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelreTro.Client.Data
{
    /// <summary>
    /// The multi-sensor transform tables of a camera by table id: Item1 is the table (Base64 once
    /// fetched, the description while it is still asked for), Item2 the description. Kept in the
    /// view item's CustomTransform property as text.
    /// </summary>
    public class TransformCollection : Dictionary<string, Tuple<string, string>>
    {
        /// <summary>The number of tables the camera listed; all are in once Count reaches it.</summary>
        public int ExpectedTransformCount { get; set; }

        public string GetTransformString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>Replaces the tables with the ones in the text GetTransformString wrote.</summary>
        public void SetTransformString(string transformString)
        {
            Clear();
            var transforms = JsonConvert.DeserializeObject<Dictionary<string, Tuple<string, string>>>(transformString);
            if (transforms != null)
            {
                foreach (var transform in transforms)
                {
                    Add(transform.Key, transform.Value);
                }
            }
            ExpectedTransformCount = Count;
        }
    }
}
