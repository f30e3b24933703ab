public class SpearItemEquippedState : ItemBaseEquippedState
{
}
