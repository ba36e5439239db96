/*
 * A lead gathered from one listing's detail page.
 */
namespace Obsalin
{
    public class Lead
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Phone { get; set; }

        public string Url { get; set; }
    }
}
