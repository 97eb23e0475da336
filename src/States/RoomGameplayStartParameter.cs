/*
 * Carries the level to show and a callback for leaving it.
 */
using System;
using Common.Managers.States;
using UnityEngine;

namespace States
{
  public class RoomGameplayStartParameter : StartParameter
  {
    public LevelRepBase activeLevel;
    public Action onReturn;
  }
}
