/*
 * Declares the enums used by the dinosaur buff system: how a buff is calculated, how it applies to
 * a parameter, which buff or visual effect it is, which status flags can be checked, and the
 * power-up kinds. BuffType keeps two separate numeric blocks.
 */
namespace DinosaurControl
{
    public enum BuffCalcType
    {
        once,
        continous,
        periodic
    }

    /// <summary>
    /// Starts at 1, so 0 is not a valid parameter type.
    /// </summary>
    public enum BuffParamType
    {
        overwrite = 1,
        trans,
        scale
    }

    /// <summary>
    /// speed through prevent_influence_force run from 1 to 18; a new member added before stamina
    /// takes 19 onward without reaching the block at 101.
    /// </summary>
    public enum BuffType
    {
        speed = 1,
        boost_no_consume,
        invisible,
        strength,
        gigantism,
        boost_lock,
        attack_lock,
        invincible,
        ignore_powerup,
        morph,
        model_transparent,
        foliage_interact_a,
        foliage_interact_b,
        foliage_interact_c,
        prevent_foliage_damage,
        prevent_influence_slip,
        prevent_influence_speed,
        prevent_influence_force,
        /// <summary>
        /// Explicit 101 starts a second block; stamina_max and boost follow as 102 and 103.
        /// </summary>
        stamina = 101,
        stamina_max,
        boost
    }

    public enum EffectType
    {
        gigantism,
        invisible,
        model_transparent,
        invincible,
        boost_no_consume,
        lock_boost,
        morph,
        powerup
    }

    public enum FlagCheckType
    {
        check_die,
        check_invisible,
        check_gigantism,
        check_boost_no_consume,
        check_boost_lock,
        check_attack_lock,
        check_movable,
        check_model_transparent,
        check_morph
    }

    public enum PowerUpType
    {
        invisible,
        speed_up
    }
}
