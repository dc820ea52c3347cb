/*
 * Wraps Exchange Web Services calls that use the UserName, PassWord, Domain and Url properties, so
 * these must be set before either method is called. Each method builds its own
 * ExchangeServiceBinding from them and asks for the Exchange 2010 schema. CreateEmail sends a
 * fixed-text message from one address to another, keeps a copy in Sent Items and reports the
 * outcome on the console. GetMailMessage resolves the Inbox with GetFolder and lists its items
 * with FindItem. It then makes one GetItem call per item to read the body type, and returns one
 * EmailInfo per message while counting unread ones through its out parameter.
 */
using System;
using System.Net;
using LyncplusProxy.EWSServices;

namespace LyncplusProxy
{
	public class ExchangeControl
	{
		/// <summary>
		/// 指定域帐户
		/// </summary>
		public string UserName { get; set; }
        /// <summary>
		/// 指定密码
        /// </summary>
		public string PassWord { get; set; }

        /// <summary>
        /// 域规则
        /// </summary>
        public string Domain { get; set; }
		/// <summary>
		/// 站点
	   /// </summary>
		public string Url { get; set; }

	   public void CreateEmail(string mailFrom, string mailTo)
       {
		   //assign bind critical
		   ExchangeServiceBinding ewsBinding = new ExchangeServiceBinding();
		   // The RequestServerVersion header tells the server which schema version to use for this
		   // request.
		   ewsBinding.RequestServerVersionValue = new RequestServerVersion();
		   ewsBinding.RequestServerVersionValue.Version = ExchangeVersionType.Exchange2010;
		   //set the use of which user to login
		   ewsBinding.Credentials = new NetworkCredential(UserName, PassWord, Domain);
		   // The endpoint and credentials are read from the properties at call time, so changing
		   // them affects only later calls.
		   ewsBinding.Url = Url;
		   
		   // Form the CreateItem request
		   CreateItemType createItemRequest = new
			  CreateItemType();
		   // SendAndSaveCopy both sends the message and stores it. The Specified flag must be true
		   // or the XML serializer leaves MessageDisposition out of the request.
		   createItemRequest.MessageDisposition = MessageDispositionType.SendAndSaveCopy;
		   createItemRequest.MessageDispositionSpecified = true;

		   //Set the mail storage path
		   createItemRequest.SavedItemFolderId = new
			  TargetFolderIdType();
		   // The saved copy goes to the Sent Items distinguished folder, so no folder id has to be
		   // looked up first.
		   DistinguishedFolderIdType DisFol = new DistinguishedFolderIdType();
		   DisFol.Id = DistinguishedFolderIdNameType.sentitems;
		   createItemRequest.SavedItemFolderId.Item = DisFol;

		   // Form the array of items to send
		   createItemRequest.Items = new
			  NonEmptyArrayOfAllItemsType();
		   // Subject and body are fixed text. Only the sender and the single recipient come from
		   // the arguments.
		   MessageType message = new MessageType();
		   message.Subject = "Tommy Test";
		   message.Body = new BodyType();
		   message.Body.BodyType1 =
			BodyTypeType.Text;
		   message.Body.Value = "This is tommy's test use exchange webservice";
		   message.ItemClass = "IPM.Note";
		   message.Sender = new SingleRecipientType();
		   message.Sender.Item = new EmailAddressType();
		   message.Sender.Item.EmailAddress = mailFrom;
		   // This is exactly one To recipient; more addresses would need a larger array.
		   message.ToRecipients = new EmailAddressType[1];
		   message.ToRecipients[0] = new EmailAddressType();
		   message.ToRecipients[0].
			  EmailAddress = mailTo;
		   message.Sensitivity = SensitivityChoicesType.Normal;
		   message.IsRead = false;
		 
		   //finally set all critical items to request
		   createItemRequest.Items.Items = new
			  ItemType[1];
		   createItemRequest.Items.Items[0] = message;
		   // Invoke the service and get the response 
		   try
		   {
				// Only the first response message is inspected, which matches the single item
				// placed in the request.
				CreateItemResponseType createItemResponse = ewsBinding.CreateItem(createItemRequest);

				// An Error response class is turned into an exception so that it reaches the same
				// catch block as transport failures.
				if (createItemResponse.ResponseMessages.Items[0].ResponseClass == ResponseClassType.Error)
				{
					throw new Exception(createItemResponse.ResponseMessages.Items[0].MessageText);
				}
					Console.WriteLine("Item was created");
					Console.ReadLine();
		   }
		   catch (Exception ex)
		   {
				// Errors from the call or from the Error response are printed and not rethrown.
				// Like the success path, the method then blocks until a line is entered on the
				// console.
				Console.WriteLine(ex.Message);
				Console.ReadLine();
		   }
       }

	   /// <summary>
	   /// Returns one EmailInfo per item directly in the Inbox and sets unreadCount to how many
	   /// have IsRead false. For example, five messages with two unread give five entries and
	   /// unreadCount 2.
	   /// </summary>
	   public EmailInfoCollection GetMailMessage(out int unreadCount)
	   {
		   // The out parameter must be assigned before any return, and starting at zero lets the
		   // loop count upward.
		   unreadCount = 0;
		   // Create the binding
		   ExchangeServiceBinding ewsBinding = new ExchangeServiceBinding();
		  ewsBinding.RequestServerVersionValue = new RequestServerVersion();
		   ewsBinding.RequestServerVersionValue.Version = ExchangeVersionType.Exchange2010;
		   //set you need to login to which acconut
		   System.Net.NetworkCredential nc = new System.Net.NetworkCredential(UserName, PassWord, Domain);
		   System.Net.ICredentials icc = nc;
		   // Get Information about the mailbox using GetFolder request
		    // Form the GetFolder request

		   ewsBinding.Credentials = icc;
		   ewsBinding.Url = Url;
		   DistinguishedFolderIdType[] folderIDArrayRequest = new DistinguishedFolderIdType[1];
		   folderIDArrayRequest[0] = new DistinguishedFolderIdType();
		   // Targets the mailbox's own Inbox by distinguished name rather than by a known folder
		   // id.
		   folderIDArrayRequest[0].Id = DistinguishedFolderIdNameType.inbox; //inbox=the specify folder you want to access
		   
		   PathToUnindexedFieldType unreadCountPath = new PathToUnindexedFieldType();
		   // Despite the variable name, this path asks for the folder display name.
		   unreadCountPath.FieldURI = UnindexedFieldURIType.folderDisplayName;
		   

		   // Also asks for an extended MAPI property addressed by tag, typed as a string.
		   PathToExtendedFieldType queryPropertiesKey = new PathToExtendedFieldType();
		   queryPropertiesKey.PropertyTag = "0x3004";
		   queryPropertiesKey.PropertyType = MapiPropertyTypeType.String;
		   

		   GetFolderType gfrequest = new GetFolderType();
		   gfrequest.FolderIds = folderIDArrayRequest;
		   gfrequest.FolderShape = new FolderResponseShapeType();
		   // IdOnly plus the two extra properties keeps the GetFolder reply small. FindItem only
		   // needs the FolderId from it.
		   gfrequest.FolderShape.BaseShape = DefaultShapeNamesType.IdOnly;
		   gfrequest.FolderShape.AdditionalProperties = new
																BasePathToElementType[2];
		   gfrequest.FolderShape.AdditionalProperties[0] = unreadCountPath;
		   gfrequest.FolderShape.AdditionalProperties[1] = queryPropertiesKey;
		   // Invoke the service and get the response
		   GetFolderResponseType gfResponse = ewsBinding.GetFolder(gfrequest);
		   // Return the search results
		   FolderInfoResponseMessageType folderResponseMessage = (FolderInfoResponseMessageType)gfResponse.ResponseMessages.Items[0];

		   //Get the Emmails

			   // Form the FindItem request
			   FindItemType findItemRequest = new FindItemType();
			   // Shallow traversal lists items directly in the Inbox, not those in its subfolders.
			   findItemRequest.Traversal =
				ItemQueryTraversalType.Shallow;
			   findItemRequest.ItemShape = new ItemResponseShapeType();
			   // Even with AllProperties, FindItem does not return message bodies, which is why
			   // each item is fetched again with GetItem below.
			   findItemRequest.ItemShape.BaseShape =
				DefaultShapeNamesType.AllProperties;
			   findItemRequest.ParentFolderIds = new
				  FolderIdType[1];
			   // Uses the id returned for the first and only folder requested from GetFolder.
			   findItemRequest.ParentFolderIds[0] =
				  folderResponseMessage.Folders[0].FolderId;
			   // Invoke the service and get the response
			   FindItemResponseType findItemResponse =
				  ewsBinding.FindItem(findItemRequest);
			  
		   //Pharsing result and forming the Email message.

			   EmailInfoCollection emailInfoList = new EmailInfoCollection();
			   // Pharse the FindItem response and extract findl
			   foreach (var findItemResponseResult in findItemResponse.ResponseMessages.Items)
			   {
				   FindItemResponseMessageType findItemResponseMessage =
						(FindItemResponseMessageType)
						findItemResponseResult;
				   // An empty folder reports zero items in view, so the inner loop is skipped and
				   // the list stays empty.
				   if (findItemResponseMessage.RootFolder.TotalItemsInView > 0)
				   {
					   // RootFolder.Item holds the array of found items; casting it exposes Items
					   // for enumeration.
					   foreach (var item in ((ArrayOfRealItemsType)findItemResponseMessage.RootFolder.Item).Items)
					   {
						   EmailInfo emailInfo = new EmailInfo();
						   emailInfo.Subject = item.Subject;
						   // The sender name is read through MessageType.From, so each item is
						   // treated as a message here.
						   emailInfo.Name = ((MessageType)item).From.Item.Name;
						   emailInfo.DisplayTo = item.DisplayTo;
						   emailInfo.DisplayCc = item.DisplayCc;
						   emailInfo.Size = item.Size;
						   emailInfo.Importance = item.Importance.ToString();
						   emailInfo.HasAttachments = item.HasAttachments;
						   emailInfo.DateTimeReceived = item.DateTimeReceived;
						   // Adding zero hours leaves DateTimeSent unchanged.
						   emailInfo.DateTimeSent = item.DateTimeSent.AddHours(Convert.ToInt32(0));
						   // IsRead on EmailInfo is only set when true. Unread messages keep
						   // EmailInfo's default and add one to unreadCount.
						   if (((MessageType)item).IsRead)
						   {
							   emailInfo.IsRead = true;
						   }
						   else
						   {
							   unreadCount++;
						   }

						   // Form the GetItem request
						   GetItemType getItemRequest = new GetItemType();
						   // One GetItem round trip per message, so n messages cost n extra calls;
						   // MIME content is requested along with all properties.
						   getItemRequest.ItemIds = new BaseItemIdType[1];
						   getItemRequest.ItemIds[0] = item.ItemId;
						   getItemRequest.ItemShape = new ItemResponseShapeType();
						   getItemRequest.ItemShape.BaseShape = DefaultShapeNamesType.AllProperties;
						   getItemRequest.ItemShape.IncludeMimeContent = true;
						   // Invoke the service and get the response
						   GetItemResponseType getItemResponse =
							  ewsBinding.GetItem(getItemRequest);


						   ItemInfoResponseMessageType getItemResponseMessage =
						   getItemResponse.ResponseMessages.Items[0] as ItemInfoResponseMessageType;
						   // Only the body type name is copied from the full item. The body text
						   // and MIME content are not stored in EmailInfo.
						   emailInfo.BodyType = getItemResponseMessage.Items.Items[0].Body.BodyType1.ToString();
						   emailInfoList.Add(emailInfo);
					   }
				   }
			   }
			   // Entries are in the order FindItem returned the items.
			   return emailInfoList;
		   }
             }
     }
