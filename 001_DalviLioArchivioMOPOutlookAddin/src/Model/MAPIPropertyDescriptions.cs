/*
 * Declares two shared MAPI property descriptions: a boolean named property identified by a GUID
 * and a string name, and a byte-array property addressed by a fixed property tag.
 */
using System;
using caltevia.Common.MAPI;
using caltevia.Common.MAPI.NamespaceProvider;
using caltevia.Common.MAPI.PropertyDescription;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model
{
    public static class MAPIPropertyDescriptions
    {
        public static Bool UploadedToDalvilioPropertyDescription = new Bool(new StringNamespaceProvider(new Guid("{02902D0F-31F4-4557-B3ED-63C272B147B9}"), "DalviLioArchivio"));
        public static Bytes AttachmentIdPropertyDescription = new Bytes(new PropertyTagNamespaceProvider(0x0FF90102));
    }
}
