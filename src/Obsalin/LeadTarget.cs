/*
 * A listing found on a list page, whose detail page is still to be read.
 */
namespace Obsalin
{
    public class LeadTarget
    {
        public string Id { get; set; }

        public string Url { get; set; }
    }
}
