/*
 * A life cycle: Initialize with a settings map, then Start and Stop.
 */
using System;
using System.Collections.Generic;

namespace Draviria.Storage
{
  public interface IInitialize
  {
    void Initialize(IDictionary<string, Object> settings);
    void Start();
    void Stop();
  }
}
