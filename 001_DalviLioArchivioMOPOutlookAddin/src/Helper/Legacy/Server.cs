using System;
using System.Collections.Generic;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy
{
    /// <summary>
    /// An archive server: its address and its archive rooms, whose positions are the room indices
    /// sent with an upload.
    /// </summary>
    public class Server
    {
        public String IP { get; set; }

        public List<Archivio> Archivios { get; set; }
    }
}
