namespace CIG {
    /// <summary>
    /// A platform's consent dialog and the answer kept for it (see ConsentRequester).
    /// </summary>
    public interface IConsentRequester {
        void ShowConsentDialog (string title, string message, string tosButtonLabel, string acceptButtonLabel, string callbackGameObjectName, string callbackMethodName);

        void ResetConsent ();

        bool IsLocatedInEU { get; }

        bool HasRequestedConsent { get; }

        bool HasConsent { get; }

        long ConsentRequestTimeStamp { get; }

        bool IsShowingConsentDialog { get; }
    }
}
