/// <summary>
/// Holds the platform's external utilities (mail composer and the like).
/// </summary>
public class ExternalUtillsManager : BaseSingletonObject
{
    /// <summary>
    /// Opens the mail composer through the base class's mailto link.
    /// </summary>
    private class MailToExternalUtills : ExternalUtillsInterface
    {
        public override void showMailComposer(DataManager.EmailDescription emailDescription)
        {
            SendEmail(emailDescription.recipient, emailDescription.subject, emailDescription.body);
        }
    }

    public ExternalUtillsInterface Implementation { get; private set; }

    public ExternalUtillsManager()
    {
        Implementation = new MailToExternalUtills();
    }
}
