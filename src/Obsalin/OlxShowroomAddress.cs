/*
 * The showroom address of an OlxUserData profile; no member is read.
 */
namespace Obsalin
{
    public class OlxShowroomAddress
    {
    }
}
