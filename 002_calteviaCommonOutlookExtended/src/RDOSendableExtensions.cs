namespace caltevia.Common.Outlook.Extended
{
    using Redemption;
}
