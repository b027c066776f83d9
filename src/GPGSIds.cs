/*
 * Holds one leaderboard identifier as a compile-time string constant.
 */
using UnityEngine;

public static class GPGSIds
{
    public const string leaderboard_block_puzzle = "YOUR_LEADERBOARD_ID";
}
