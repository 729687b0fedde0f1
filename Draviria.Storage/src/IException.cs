/*
 * Lets a caller attach a message and a numeric code to an exception.
 */
using System;

namespace Draviria.Storage
{
  public interface IException
  {
    void SetExceptionContext(string message, UInt64 Code);
  }
}
