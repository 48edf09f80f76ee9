/*
 * Declares an internal class with only an empty constructor and no other members.
 */
namespace OFD_Prisabex
{
    internal class ProgressCompat
    {
        public ProgressCompat()
        {
        }
    }
}
