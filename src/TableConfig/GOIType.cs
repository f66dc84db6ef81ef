/*
 * Kinds coded 0 to 10 in sequence, then the specific variants jump to 100 and 101.
 */
namespace Farmland.Data {
    public enum GOIType {
        none = 0, // 无
        flower = 1,
        item = 2,
        power_up = 3,
        treasure = 4,
        trap = 5,
        small_enemy = 6,
        small_enemy_fast = 7,
        large_enemy = 8,
        destructible = 9,
        treasure_ex = 10,
        specific_enemy = 100,
        specific_trap = 101,
    }
}
