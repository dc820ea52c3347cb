/*
 * Declares a SOAP client for Exchange Web Services together with the XML-mapped types it sends and
 * receives. Each of the four operations serializes one request object as the whole SOAP body,
 * attaches RequestServerVersionValue as a SOAP header, and casts the first returned object to the
 * matching response type. Request wrappers live in the EWS messages namespace and the shared data
 * types in the types namespace. Polymorphic fields are resolved through XmlInclude, XmlArrayItem
 * and XmlElement attributes that map element names to subclasses, and optional value fields are
 * paired with a Specified flag that decides whether they are written.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace LyncplusProxy.EWSServices
{
    /// <summary>
    /// Exchange Web Services client (SOAP 1.1, document/literal): the operations ExchangeControl
    /// calls, with the RequestServerVersion header.
    /// </summary>
    [WebServiceBinding(Name = "ExchangeServiceBinding", Namespace = Ews.Messages)]
    [XmlInclude(typeof(BaseFolderIdType))]
    [XmlInclude(typeof(BasePathToElementType))]
    [XmlInclude(typeof(BaseItemIdType))]
    public class ExchangeServiceBinding : SoapHttpClientProtocol
    {
        /// <summary>
        /// Set this before a call: the SoapHeader attributes below copy it into each request's
        /// header, where it names the schema version the server should use.
        /// </summary>
        public RequestServerVersion RequestServerVersionValue;

        [SoapHeader("RequestServerVersionValue")]
        [SoapDocumentMethod(Ews.Messages + "/GetFolder", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("GetFolderResponse", Namespace = Ews.Messages)]
        public GetFolderResponseType GetFolder([XmlElement("GetFolder", Namespace = Ews.Messages)] GetFolderType GetFolder1)
        {
            // With the Bare style, the GetFolderType object is itself the body element, named
            // GetFolder by its parameter attribute; Invoke returns the out values, and element 0
            // is the response.
            return (GetFolderResponseType)Invoke("GetFolder", new object[] { GetFolder1 })[0];
        }

        [SoapHeader("RequestServerVersionValue")]
        [SoapDocumentMethod(Ews.Messages + "/FindItem", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("FindItemResponse", Namespace = Ews.Messages)]
        public FindItemResponseType FindItem([XmlElement("FindItem", Namespace = Ews.Messages)] FindItemType FindItem1)
        {
            // Same pattern as GetFolder; the SOAPAction is the messages namespace followed by the
            // operation name.
            return (FindItemResponseType)Invoke("FindItem", new object[] { FindItem1 })[0];
        }

        [SoapHeader("RequestServerVersionValue")]
        [SoapDocumentMethod(Ews.Messages + "/GetItem", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("GetItemResponse", Namespace = Ews.Messages)]
        public GetItemResponseType GetItem([XmlElement("GetItem", Namespace = Ews.Messages)] GetItemType GetItem1)
        {
            return (GetItemResponseType)Invoke("GetItem", new object[] { GetItem1 })[0];
        }

        [SoapHeader("RequestServerVersionValue")]
        [SoapDocumentMethod(Ews.Messages + "/CreateItem", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("CreateItemResponse", Namespace = Ews.Messages)]
        public CreateItemResponseType CreateItem([XmlElement("CreateItem", Namespace = Ews.Messages)] CreateItemType CreateItem1)
        {
            // CreateItem responses carry ItemInfoResponseMessageType entries just like GetItem;
            // ArrayOfResponseMessagesType records which element each entry came from.
            return (CreateItemResponseType)Invoke("CreateItem", new object[] { CreateItem1 })[0];
        }
    }

    internal static class Ews
    {
        /// <summary>
        /// Messages holds the request and response wrappers; Types holds the data they carry, such
        /// as ids, folders and items.
        /// </summary>
        public const string Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        public const string Types = "http://schemas.microsoft.com/exchange/services/2006/types";
    }

    [XmlType(Namespace = Ews.Types)]
    [XmlRoot(Namespace = Ews.Types, IsNullable = false)]
    public class RequestServerVersion : SoapHeader
    {
        /// <summary>
        /// Written as an attribute holding the enum member name, for example
        /// Version="Exchange2010"; when nothing is assigned it is Exchange2007, the first member.
        /// </summary>
        [XmlAttribute] public ExchangeVersionType Version;
    }

    /// <summary>
    /// Member names are the wire values, so renaming one changes what is sent.
    /// </summary>
    [XmlType(Namespace = Ews.Types)]
    public enum ExchangeVersionType { Exchange2007, Exchange2007_SP1, Exchange2010 }

    // ---- requests ----

    [XmlType(Namespace = Ews.Messages)]
    public class GetFolderType
    {
        public FolderResponseShapeType FolderShape;
        /// <summary>
        /// The element name tells the subtype: a DistinguishedFolderIdType entry is written as
        /// DistinguishedFolderId and a FolderIdType as FolderId, both in the types namespace.
        /// </summary>
        [XmlArrayItem("DistinguishedFolderId", typeof(DistinguishedFolderIdType), Namespace = Ews.Types)]
        [XmlArrayItem("FolderId", typeof(FolderIdType), Namespace = Ews.Types)]
        public BaseFolderIdType[] FolderIds;
    }

    [XmlType(Namespace = Ews.Messages)]
    public class FindItemType
    {
        public ItemResponseShapeType ItemShape;
        [XmlArrayItem("DistinguishedFolderId", typeof(DistinguishedFolderIdType), Namespace = Ews.Types)]
        [XmlArrayItem("FolderId", typeof(FolderIdType), Namespace = Ews.Types)]
        public BaseFolderIdType[] ParentFolderIds;
        /// <summary>
        /// There is no Specified flag, so Traversal is always written; when left unset it is
        /// Shallow.
        /// </summary>
        [XmlAttribute] public ItemQueryTraversalType Traversal;
    }

    [XmlType(Namespace = Ews.Messages)]
    public class GetItemType
    {
        public ItemResponseShapeType ItemShape;
        [XmlArrayItem("ItemId", typeof(ItemIdType), Namespace = Ews.Types)]
        public BaseItemIdType[] ItemIds;
    }

    [XmlType(Namespace = Ews.Messages)]
    public class CreateItemType
    {
        /// <summary>
        /// The folder the created item is saved in; its Item is written as DistinguishedFolderId or
        /// FolderId depending on its runtime type.
        /// </summary>
        public TargetFolderIdType SavedItemFolderId;
        public NonEmptyArrayOfAllItemsType Items;
        [XmlAttribute] public MessageDispositionType MessageDisposition;
        /// <summary>
        /// MessageDisposition is written only when this flag is true, following XmlSerializer's
        /// Specified convention.
        /// </summary>
        [XmlIgnore] public bool MessageDispositionSpecified;
    }

    [XmlType(Namespace = Ews.Types)]
    public class FolderResponseShapeType
    {
        /// <summary>
        /// Always written; when left unset it is IdOnly, the first member.
        /// </summary>
        public DefaultShapeNamesType BaseShape;
        [XmlArrayItem("FieldURI", typeof(PathToUnindexedFieldType))]
        [XmlArrayItem("ExtendedFieldURI", typeof(PathToExtendedFieldType))]
        public BasePathToElementType[] AdditionalProperties;
    }

    [XmlType(Namespace = Ews.Types)]
    public class ItemResponseShapeType
    {
        public DefaultShapeNamesType BaseShape;
        /// <summary>
        /// IncludeMimeContent is written only when IncludeMimeContentSpecified is true, so false
        /// and absent can be told apart.
        /// </summary>
        public bool IncludeMimeContent;
        [XmlIgnore] public bool IncludeMimeContentSpecified;
    }

    [XmlType(Namespace = Ews.Types)]
    public enum DefaultShapeNamesType { IdOnly, Default, AllProperties }

    [XmlType(Namespace = Ews.Types)]
    public enum ItemQueryTraversalType { Shallow, SoftDeleted, Associated }

    [XmlType(Namespace = Ews.Types)]
    public enum MessageDispositionType { SaveOnly, SendOnly, SendAndSaveCopy }

    /// <summary>
    /// Abstract base of the field paths; the XmlInclude attributes let the serializer emit either
    /// subclass wherever this type is declared.
    /// </summary>
    [XmlType(Namespace = Ews.Types)]
    [XmlInclude(typeof(PathToUnindexedFieldType))]
    [XmlInclude(typeof(PathToExtendedFieldType))]
    public abstract class BasePathToElementType { }

    [XmlType(Namespace = Ews.Types)]
    public class PathToUnindexedFieldType : BasePathToElementType
    {
        [XmlAttribute] public UnindexedFieldURIType FieldURI;
    }

    [XmlType(Namespace = Ews.Types)]
    public enum UnindexedFieldURIType
    {
        /// <summary>
        /// XmlEnum maps each member to its wire value; for example, folderUnreadCount is sent as
        /// folder:UnreadCount.
        /// </summary>
        [XmlEnum("folder:DisplayName")] folderDisplayName,
        [XmlEnum("folder:UnreadCount")] folderUnreadCount,
    }

    [XmlType(Namespace = Ews.Types)]
    public class PathToExtendedFieldType : BasePathToElementType
    {
        /// <summary>
        /// The MAPI property tag is kept as text, exactly as it goes on the wire.
        /// </summary>
        [XmlAttribute] public string PropertyTag;
        [XmlAttribute] public MapiPropertyTypeType PropertyType;
    }

    [XmlType(Namespace = Ews.Types)]
    public enum MapiPropertyTypeType { Integer, String, Boolean, SystemTime }

    // ---- folders and items ----

    [XmlType(Namespace = Ews.Types)]
    [XmlInclude(typeof(DistinguishedFolderIdType))]
    [XmlInclude(typeof(FolderIdType))]
    public abstract class BaseFolderIdType { }

    [XmlType(Namespace = Ews.Types)]
    public class DistinguishedFolderIdType : BaseFolderIdType
    {
        /// <summary>
        /// Member names such as inbox and sentitems are sent unchanged as the Id attribute.
        /// </summary>
        [XmlAttribute] public DistinguishedFolderIdNameType Id;
    }

    [XmlType(Namespace = Ews.Types)]
    public enum DistinguishedFolderIdNameType { inbox, sentitems, drafts, deleteditems, outbox }

    [XmlType(Namespace = Ews.Types)]
    public class FolderIdType : BaseFolderIdType
    {
        [XmlAttribute] public string Id;
        [XmlAttribute] public string ChangeKey;
    }

    [XmlType(Namespace = Ews.Types)]
    public class TargetFolderIdType
    {
        [XmlElement("DistinguishedFolderId", typeof(DistinguishedFolderIdType))]
        [XmlElement("FolderId", typeof(FolderIdType))]
        public BaseFolderIdType Item;
    }

    /// <summary>
    /// XmlInclude lets a Folder element in a response be read as FolderType, even though fields are
    /// declared as BaseFolderType.
    /// </summary>
    [XmlType(Namespace = Ews.Types)]
    [XmlInclude(typeof(FolderType))]
    public class BaseFolderType
    {
        public FolderIdType FolderId;
        public string DisplayName;
    }

    [XmlType(Namespace = Ews.Types)]
    public class FolderType : BaseFolderType
    {
        public int UnreadCount;
        /// <summary>
        /// The deserializer sets this when the UnreadCount element was present, so a real 0 can be
        /// told from a missing value.
        /// </summary>
        [XmlIgnore] public bool UnreadCountSpecified;
    }

    [XmlType(Namespace = Ews.Types)]
    [XmlInclude(typeof(ItemIdType))]
    public abstract class BaseItemIdType { }

    [XmlType(Namespace = Ews.Types)]
    public class ItemIdType : BaseItemIdType
    {
        [XmlAttribute] public string Id;
        [XmlAttribute] public string ChangeKey;
    }

    [XmlType(Namespace = Ews.Types)]
    public class NonEmptyArrayOfAllItemsType
    {
        /// <summary>
        /// The runtime type picks the element: a MessageType is written as Message and any other
        /// ItemType as Item; reading maps them back the same way.
        /// </summary>
        [XmlElement("Item", typeof(ItemType))]
        [XmlElement("Message", typeof(MessageType))]
        public ItemType[] Items;
    }

    [XmlType(Namespace = Ews.Types)]
    public class ArrayOfRealItemsType
    {
        /// <summary>
        /// Same element-to-type mapping, for items returned in responses.
        /// </summary>
        [XmlElement("Item", typeof(ItemType))]
        [XmlElement("Message", typeof(MessageType))]
        public ItemType[] Items;
    }

    [XmlType(Namespace = Ews.Types)]
    [XmlInclude(typeof(MessageType))]
    public class ItemType
    {
        /// <summary>
        /// XmlSerializer writes and reads these fields in declaration order, so reordering them
        /// changes the element sequence on the wire.
        /// </summary>
        public ItemIdType ItemId;
        public string ItemClass;
        public string Subject;
        public SensitivityChoicesType Sensitivity;
        /// <summary>
        /// Each Specified flag decides whether the field before it is written, and it is set when
        /// reading finds that element.
        /// </summary>
        [XmlIgnore] public bool SensitivitySpecified;
        public BodyType Body;
        public DateTime DateTimeReceived;
        [XmlIgnore] public bool DateTimeReceivedSpecified;
        public int Size;
        [XmlIgnore] public bool SizeSpecified;
        public ImportanceChoicesType Importance;
        [XmlIgnore] public bool ImportanceSpecified;
        public DateTime DateTimeSent;
        [XmlIgnore] public bool DateTimeSentSpecified;
        public string DisplayCc;
        public string DisplayTo;
        public bool HasAttachments;
        [XmlIgnore] public bool HasAttachmentsSpecified;
    }

    [XmlType(Namespace = Ews.Types)]
    public class MessageType : ItemType
    {
        public SingleRecipientType Sender;
        /// <summary>
        /// Each recipient is written as a Mailbox element inside ToRecipients.
        /// </summary>
        [XmlArrayItem("Mailbox", IsNullable = false)]
        public EmailAddressType[] ToRecipients;
        public bool IsRead;
        [XmlIgnore] public bool IsReadSpecified;
        public SingleRecipientType From;
    }

    [XmlType(Namespace = Ews.Types)]
    public class SingleRecipientType
    {
        /// <summary>
        /// The single address is the Mailbox child element.
        /// </summary>
        [XmlElement("Mailbox")] public EmailAddressType Item;
    }

    [XmlType(Namespace = Ews.Types)]
    public class EmailAddressType
    {
        public string Name;
        public string EmailAddress;
    }

    [XmlType(Namespace = Ews.Types)]
    public class BodyType
    {
        /// <summary>
        /// A C# member cannot share its class's name, so the field is BodyType1 and the attribute
        /// name is set back to BodyType.
        /// </summary>
        [XmlAttribute("BodyType")] public BodyTypeType BodyType1;
        /// <summary>
        /// XmlText puts the body content directly as the element's text.
        /// </summary>
        [XmlText] public string Value;
    }

    [XmlType(Namespace = Ews.Types)]
    public enum BodyTypeType { HTML, Text }

    [XmlType(Namespace = Ews.Types)]
    public enum SensitivityChoicesType { Normal, Personal, Private, Confidential }

    [XmlType(Namespace = Ews.Types)]
    public enum ImportanceChoicesType { Low, Normal, High }

    // ---- responses ----

    [XmlType(Namespace = Ews.Messages)]
    public class BaseResponseMessageType
    {
        public ArrayOfResponseMessagesType ResponseMessages;
    }

    /// <summary>
    /// These four differ only in name; each carries just the inherited ResponseMessages.
    /// </summary>
    [XmlType(Namespace = Ews.Messages)] public class GetFolderResponseType : BaseResponseMessageType { }
    [XmlType(Namespace = Ews.Messages)] public class FindItemResponseType : BaseResponseMessageType { }
    [XmlType(Namespace = Ews.Messages)] public class GetItemResponseType : BaseResponseMessageType { }
    [XmlType(Namespace = Ews.Messages)] public class CreateItemResponseType : BaseResponseMessageType { }

    [XmlType(Namespace = Ews.Messages)]
    public class ArrayOfResponseMessagesType
    {
        /// <summary>
        /// Both GetItemResponseMessage and CreateItemResponseMessage map to
        /// ItemInfoResponseMessageType, so the type alone does not show which element was read;
        /// XmlChoiceIdentifier records that in ItemsElementName, index for index with Items.
        /// </summary>
        [XmlElement("GetFolderResponseMessage", typeof(FolderInfoResponseMessageType))]
        [XmlElement("FindItemResponseMessage", typeof(FindItemResponseMessageType))]
        [XmlElement("GetItemResponseMessage", typeof(ItemInfoResponseMessageType))]
        [XmlElement("CreateItemResponseMessage", typeof(ItemInfoResponseMessageType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public ResponseMessageType[] Items;
        /// <summary>
        /// When serializing, this array must have the same length as Items; when reading, the
        /// serializer fills it.
        /// </summary>
        [XmlIgnore]
        public ResponseMessageKind[] ItemsElementName;
    }

    /// <summary>
    /// Member names must match the element names above exactly; IncludeInSchema = false keeps this
    /// enum out of any generated schema.
    /// </summary>
    [XmlType(Namespace = Ews.Messages, IncludeInSchema = false)]
    public enum ResponseMessageKind { GetFolderResponseMessage, FindItemResponseMessage, GetItemResponseMessage, CreateItemResponseMessage }

    [XmlType(Namespace = Ews.Messages)]
    [XmlInclude(typeof(FolderInfoResponseMessageType))]
    [XmlInclude(typeof(FindItemResponseMessageType))]
    [XmlInclude(typeof(ItemInfoResponseMessageType))]
    public class ResponseMessageType
    {
        public string MessageText;
        public string ResponseCode;
        /// <summary>
        /// Read from the ResponseClass attribute; when the attribute is absent the field stays
        /// Success, the first member.
        /// </summary>
        [XmlAttribute] public ResponseClassType ResponseClass;
    }

    [XmlType(Namespace = Ews.Types)]
    public enum ResponseClassType { Success, Warning, Error }

    [XmlType(Namespace = Ews.Messages)]
    public class FolderInfoResponseMessageType : ResponseMessageType
    {
        /// <summary>
        /// Each Folder element in the types namespace becomes a FolderType.
        /// </summary>
        [XmlArrayItem("Folder", typeof(FolderType), Namespace = Ews.Types)]
        public BaseFolderType[] Folders;
    }

    [XmlType(Namespace = Ews.Messages)]
    public class FindItemResponseMessageType : ResponseMessageType
    {
        public FindItemParentType RootFolder;
    }

    [XmlType(Namespace = Ews.Types)]
    public class FindItemParentType
    {
        /// <summary>
        /// Item is typed object, but the only mapping given reads the Items element as
        /// ArrayOfRealItemsType.
        /// </summary>
        [XmlElement("Items", typeof(ArrayOfRealItemsType))]
        public object Item;
        /// <summary>
        /// These attributes describe the returned range: the total count in the view and whether
        /// the last item is included.
        /// </summary>
        [XmlAttribute] public int TotalItemsInView;
        [XmlAttribute] public bool IncludesLastItemInRange;
    }

    [XmlType(Namespace = Ews.Messages)]
    public class ItemInfoResponseMessageType : ResponseMessageType
    {
        /// <summary>
        /// Holds the items fetched by GetItem or created by CreateItem.
        /// </summary>
        public ArrayOfRealItemsType Items;
    }

    // Event arguments of the asynchronous operations whose handlers the client declares.
    public class AddDelegateCompletedEventArgs : AsyncCompletedEventArgs { public AddDelegateCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    /// <summary>
    /// Like the class above, each of these only forwards the error, cancellation flag and user
    /// state to AsyncCompletedEventArgs and adds no result.
    /// </summary>
    public class ApplyConversationActionCompletedEventArgs : AsyncCompletedEventArgs { public ApplyConversationActionCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class ConvertIdCompletedEventArgs : AsyncCompletedEventArgs { public ConvertIdCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class CopyFolderCompletedEventArgs : AsyncCompletedEventArgs { public CopyFolderCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class CopyItemCompletedEventArgs : AsyncCompletedEventArgs { public CopyItemCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
    public class CreateAttachmentCompletedEventArgs : AsyncCompletedEventArgs { public CreateAttachmentCompletedEventArgs(Exception e, bool cancelled, object state) : base(e, cancelled, state) { } }
}
