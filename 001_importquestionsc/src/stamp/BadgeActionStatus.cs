/*
 * Two badge action values: StartBadge is 0 and EndBadge is 1.
 */
namespace import_questions_c.stamp
{
    public enum BadgeActionStatus
    {
        StartBadge,
        EndBadge
    }
}
