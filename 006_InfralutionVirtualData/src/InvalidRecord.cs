using System;
using System.Runtime.Serialization;

namespace Infralution.VirtualData
{
    /// <summary>
    /// Represents the errors that occur when accessing a record fails
    /// </summary>
    public class InvalidRecord : System.Exception
    {
          public InvalidRecord() 
          {
          }
          public InvalidRecord(string message) : base(message) 
          {
          }
          /// <summary>
          /// Used when deserializing; the base constructor restores the message and other exception
          /// state.
          /// </summary>
          public InvalidRecord(SerializationInfo info, StreamingContext context) : base(info, context) 
          {
          }
    }

}
