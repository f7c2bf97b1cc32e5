/*
 * Gives the data layer its own CacheProvider subclass, adding no members.
 */
using Freed.CacheProvider;

namespace SybeDex.DAL
{
    class AppCache : CacheProvider 
    {
    }
}
