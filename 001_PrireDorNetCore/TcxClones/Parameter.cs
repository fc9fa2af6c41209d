/*
 * A named setting with a description, a ParameterType and a value kept as a string whatever the
 * type.
 */
using System;

namespace PrireDor.Models.TcxClones
{
    [Serializable]
    public class Parameter
    {        
        public string Description { get; set; }        
        public string Name { get; set; }        
        public ParameterType Type { get; set; }        
        public string Value { get; set; }
    }
}
