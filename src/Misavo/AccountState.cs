namespace Misavo;

/// <summary>Progress sync state: <c>NotConfigured</c> until an account is set up.</summary>
internal enum AccountState { NotConfigured, SignedOut, SignedIn }

/// <summary>A linked trainer's ownership, as the server says.</summary>
internal enum DeviceLink { Available, HeldByOther, Mine }
