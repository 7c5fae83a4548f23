/*
 * Enumerates positioning and heading states as numeric codes, with codes 0 to 9, a 1xx group and
 * 999.
 */
using UnityEngine;

public enum GPHPDState
{
    不定位不定向 = 0,
    单点定位定向 = 1,
    伪距差分定位定向 = 2,
    组合推算 = 3,
    RTK稳定解定位定向 = 4,
    RTK浮点解定位定向 = 5,
    单点定位不定向 = 6,
    伪距差分定位不定向 = 7,
    RTK稳定解定位不定向 = 8,
    RTK浮点解定位不定向 = 9,
    思南速度问题 = 101,
    思南位置问题 = 102,
    思南角度问题 = 103,
    思南丢失速度 = 104,
    思南丢失位置 = 105,
    思南丢失角度 = 106,
    思南不定位不定向 =110,
    思南定位不定向 = 111,
    思南不定位定向 = 112,
    完全错误 = 999,
}
