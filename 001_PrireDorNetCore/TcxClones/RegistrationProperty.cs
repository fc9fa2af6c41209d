/*
 * A named registration property with a description, a PropertyType and a string value.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class RegistrationProperty
    {        
        public string Description { get; set; }        
        public string Name { get; set; }        
        public PropertyType Type { get; set; }        
        public string Value { get; set; }
    }
}
