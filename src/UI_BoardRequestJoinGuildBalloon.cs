/*
 * Balloon for guild join request messages; it adds nothing to the base balloon.
 */
using UnityEngine;
using Message;

public class UI_BoardRequestJoinGuildBalloon : UI_BoardTextBalloon
{
}
