namespace caltevia.Common.Outlook.Extended
{
    using caltevia.Common.Outlook.Extended.Sync;
}
