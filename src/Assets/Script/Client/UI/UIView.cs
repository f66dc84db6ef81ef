/*
 * Declares shared enums for AI states, activity claim timing, animal filtering, level-up card
 * kinds and animal sorting. Each member's implicit value is its zero-based position, so inserting
 * a member shifts the values of those after it.
 */
using UnityEngine;

public enum AIState {
    none,
    born,
    wander,
    idle,
    sleep,
    alert,
    chase,
    evade,
    attack,
    skill,
    attack_idle,
    passive_attack_idle,
    lost,
    dizzy,
    flaw_attack_miss,
    flaw_qte,
    dizzy_special_dash,
    die,
    try_despawn,
    prepare_despawn
}

public enum ActivityTimeType {
    Once,//单次领取
    During,//时间段领取
}

public enum AnimalFilterOption {
    Gender, //性别
    Rarity, //稀有度
    GrowthStage, //生长阶段 成体
    AnimalStatus, //动物状态
    CanBreed, //判断动物是否可以繁殖（根据冷却时间，喂养状况，繁育次数判断）
}

public enum AnimalLevelUpCardType {
    Explore,
    Breed,
    Load,
    BubblePerMinute,
    Stamina,
    Speed,
    Dash,
    Strength,
    IQ,
    Ice,
    Wind,
}

public enum AnimalSortType {
    Level,
    Rarity,
    Intelligence,
}
