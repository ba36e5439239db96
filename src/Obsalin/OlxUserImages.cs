/*
 * One image of an OlxUserData profile; no member is read.
 */
namespace Obsalin
{
    public class OlxUserImages
    {
    }
}
