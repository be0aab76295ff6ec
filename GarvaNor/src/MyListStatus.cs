/*
 * Answer of MyList.Islike: whether a product is in the wish list.
 */
namespace GarvaNor
{
    public enum MyListStatus
    {
        LIKE,
        DISLIKE
    }
}
