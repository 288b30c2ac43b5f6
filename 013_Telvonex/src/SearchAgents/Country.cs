namespace Telvonex.SearchAgents
{
    using Telvonex.OptimizerCommon.Util;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Simple structure to hold the country object. 
    /// </summary>
    public class Country
    {
        /// <summary>
        /// Construct The International country code object. 
        /// </summary>
        /// <param name="code"></param>
        /// <param name="name"></param>
        public Country(string code,string name)
        {
            Code = code;
            Name = name;
            // Must run after Code is assigned, since the Id is derived from it.
            GenerateId();
        }

        [JsonProperty(PropertyName = "Code")]
        public string Code { get; private set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; private set; }

        /// <summary>
        /// Not serialized with a JSON name; it is recomputed from Code in the constructor.
        /// </summary>
        public Guid Id { get; private set; }

        public override string ToString()
        {
            return Name + " (" + Code + ")"; 
        }

        private void GenerateId()
        {
            // The "Country:" prefix keeps this identifier apart from ones hashed for other kinds
            // of value, so the same code always yields the same Id.
            string value = "Country:" + Code;
            Id = HashUtil.GetGuid(value);
        }
    }
}
