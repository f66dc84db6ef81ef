/*
 * Declares an empty generic class taking two type parameters.
 */
namespace PreBattle
{
    public class BattleXX<T, V>
    {
    }
}
