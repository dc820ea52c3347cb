// Stand-in for the IM client's API (assembly Microsoft.Lync.Model): only the types and members the
// parts use. It keeps state the host example sets (the signed-in contact and its phone endpoints,
// conversations and their windows) and records what the code asks of it.
using System;
using System.Collections.Generic;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model
{
    public class Client
    {
        private readonly Self m_self = new Self();
        public Self Self { get { return m_self; } }
    }

    public class LyncClient : Client
    {
        private static readonly LyncClient s_client = new LyncClient();
        private static readonly Automation s_automation = new Automation();
        private readonly ConversationManager m_manager = new ConversationManager();
        private readonly ContactManager m_contacts = new ContactManager();

        /// <summary>
        /// Always hands back the same instance, so a client is always found here; the real
        /// GetClient throws when no client is running.
        /// </summary>
        public static LyncClient GetClient() { return s_client; }
        public static Automation GetAutomation() { return s_automation; }
        public ConversationManager ConversationManager { get { return m_manager; } }
        public ContactManager ContactManager { get { return m_contacts; } }
    }

    public class ContactManager
    {
        private readonly Dictionary<string, Contact> m_contacts = new Dictionary<string, Contact>();
        private readonly List<Group> m_groups = new List<Group> { new Group("Friends") };

        /// The contact list's groups (one, "Friends", to start with).
        public IList<Group> Groups { get { return m_groups; } }

        public Contact GetContactByUri(string uri)
        {
            Contact contact;
            if (!m_contacts.TryGetValue(uri, out contact))
                m_contacts[uri] = contact = new Contact(uri);
            return contact;
        }
    }

    public class Group
    {
        private readonly List<Contact> m_members = new List<Contact>();
        public Group(string name) { Name = name; }
        public string Name { get; private set; }
        /// The contacts the code added to this group, in order.
        public IList<Contact> Members { get { return m_members; } }

        /// <summary>
        /// Completes at once and runs the callback on the calling thread before returning, whereas
        /// the real call finishes later, once the client has acted; a contact already in the group
        /// is not added twice.
        /// </summary>
        public IAsyncResult BeginAddContact(Contact contact, AsyncCallback callback, object state)
        {
            if (!m_members.Contains(contact))
                m_members.Add(contact);
            return Extensibility.Automation.Completed(callback, state);
        }

        public void EndAddContact(IAsyncResult result) { }
    }

    public class Self
    {
        private readonly Contact m_contact = new Contact("");
        public Contact Contact { get { return m_contact; } }
    }

    public enum ContactInformationType { ContactEndpoints }

    public enum ContactEndpointType { WorkPhone, MobilePhone, HomePhone, OtherPhone }

    public class ContactEndpoint
    {
        public ContactEndpoint(ContactEndpointType type, string displayName) { Type = type; DisplayName = displayName; }
        public ContactEndpointType Type { get; private set; }
        public string DisplayName { get; private set; }
    }

    public class ContactInformationChangedEventArgs : EventArgs
    {
        public ContactInformationChangedEventArgs(IEnumerable<ContactInformationType> changed) { ChangedContactInformation = changed; }
        public IEnumerable<ContactInformationType> ChangedContactInformation { get; private set; }
    }

    public class Contact
    {
        private readonly Dictionary<ContactInformationType, object> m_info = new Dictionary<ContactInformationType, object>();

        public Contact(string uri) { Uri = uri; m_info[ContactInformationType.ContactEndpoints] = new List<object>(); }
        public string Uri { get; private set; }
        public event EventHandler<ContactInformationChangedEventArgs> ContactInformationChanged;

        public object GetContactInformation(ContactInformationType type)
        {
            object value;
            return m_info.TryGetValue(type, out value) ? value : null;
        }

        /// The client side of a change: stores the information and raises ContactInformationChanged.
        public void SetContactInformation(ContactInformationType type, object value)
        {
            m_info[type] = value;
            EventHandler<ContactInformationChangedEventArgs> handler = ContactInformationChanged;
            if (handler != null)
                handler(this, new ContactInformationChangedEventArgs(new[] { type }));
        }
    }
}

namespace Microsoft.Lync.Model.Conversation
{
    public enum ConversationProperty { ConferencingUri }

    public class Conversation
    {
        private readonly Dictionary<ConversationProperty, object> m_properties = new Dictionary<ConversationProperty, object>();
        public IDictionary<ConversationProperty, object> Properties { get { return m_properties; } }
        /// <summary>
        /// Never raised in this stub, not even when Properties is changed; the real Conversation
        /// raises it when a property changes.
        /// </summary>
        public event EventHandler<ConversationPropertyChangedEventArgs> PropertyChanged;
    }

    public class ConversationManager
    {
        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;
        public event EventHandler<ConversationManagerEventArgs> ConversationRemoved;

        public Conversation AddConversation()
        {
            Conversation conversation = new Conversation();
            EventHandler<ConversationManagerEventArgs> handler = ConversationAdded;
            if (handler != null)
                handler(this, new ConversationManagerEventArgs(conversation));
            return conversation;
        }
    }

    public class ConversationManagerEventArgs : EventArgs
    {
        public ConversationManagerEventArgs(Conversation conversation) { Conversation = conversation; }
        public Conversation Conversation { get; private set; }
    }

    public class ConversationPropertyChangedEventArgs : EventArgs
    {
        public ConversationPropertyChangedEventArgs(ConversationProperty property, object value) { Property = property; Value = value; }
        public ConversationProperty Property { get; private set; }
        public object Value { get; private set; }
    }

    public class ConversationActionAvailabilityEventArgs : EventArgs { }
    public class MessageSentEventArgs : EventArgs { }
    public class ParticipantCollectionChangedEventArgs : EventArgs { }
}

namespace Microsoft.Lync.Model.Conversation.AudioVideo
{
    /// The audio/video part of a conversation; the parts only import this namespace.
    public class AVModality { }
}

namespace Microsoft.Lync.Model.Extensibility
{
    public enum AutomationModalities { Audio = 2 }
    public enum AutomationModalitySettings { }

    /// A conversation window of the client; its Handle is a window the host owns.
    public class ConversationWindow
    {
        public ConversationWindow(Conversation.Conversation conversation, IntPtr handle) { Conversation = conversation; Handle = handle; }
        public Conversation.Conversation Conversation { get; private set; }
        public IntPtr Handle { get; private set; }
    }

    /// A conversation the code asked the client to start.
    public class StartedConversation
    {
        public AutomationModalities Modalities;
        public List<string> Participants;
        public IDictionary<AutomationModalitySettings, object> Settings;
    }

    public class Automation
    {
        private readonly Dictionary<Conversation.Conversation, ConversationWindow> m_windows = new Dictionary<Conversation.Conversation, ConversationWindow>();
        private readonly List<StartedConversation> m_started = new List<StartedConversation>();

        /// What BeginStartConversation was asked to start, in order.
        public IList<StartedConversation> StartedConversations { get { return m_started; } }

        /// The host example's side: the window that shows a conversation.
        public void SetConversationWindow(Conversation.Conversation conversation, IntPtr handle)
        {
            m_windows[conversation] = new ConversationWindow(conversation, handle);
        }

        public ConversationWindow GetConversationWindow(Conversation.Conversation conversation)
        {
            ConversationWindow window;
            if (conversation == null || !m_windows.TryGetValue(conversation, out window))
                throw new ArgumentException("no window for this conversation");
            return window;
        }

        /// <summary>
        /// Only records the request and completes at once, running the callback before returning;
        /// no conversation or window comes into being, unlike the real client, which opens one.
        /// </summary>
        public IAsyncResult BeginStartConversation(AutomationModalities modalities, IEnumerable<string> participantUris,
            IDictionary<AutomationModalitySettings, object> settings, AsyncCallback callback, object state)
        {
            m_started.Add(new StartedConversation { Modalities = modalities, Participants = new List<string>(participantUris), Settings = settings });
            return Completed(callback, state);
        }

        internal static IAsyncResult Completed(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        private class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return new System.Threading.ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
