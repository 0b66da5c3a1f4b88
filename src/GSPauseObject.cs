/*
 * Counts nested pauses per GSPauseObject in a hierarchy: pause increments counters under parent
 * and cancels touches on objects paused for the first time, resume decrements, and isPaused holds
 * while the counter is above zero.
 */
using UnityEngine;
using System;

public class GSPauseObject : MonoBehaviour {
  [NonSerialized]
  int pausedCounter = 0;
  [SerializeField]
  public bool isSection = false;

  public bool isPaused {
    get {
      return (pausedCounter > 0) ? true : false;
    }
  }
  public static void pause(Transform parent) {
    // Отменяем уже имеющиеся нажатия, так как после
    GSUtils.enumChilds(
      parent,
      (child) => {
        GSPauseObject pauseObject = child.GetComponent<GSPauseObject>();
        if(pauseObject != null) {
          // Section objects below parent answer false and are not counted; parent itself is
          // counted even when it is a section.
          if(pauseObject.isSection && child != parent) {
            return false;
          }
          // Отменяем уже имеющиеся нажатия для не остановленных компонент
          if(pauseObject.pausedCounter == 0) {
            GSTouchPerformer performer = pauseObject.GetComponent<GSTouchPerformer>();
            if(performer != null) {
              GSTouchManager.shared.cancelTouches(null, performer.handler);
            }
          }
          pauseObject.pausedCounter ++;
        }
        return true;
      }
    );
  }

  public static void resume(Transform parent) {
    GSUtils.enumChilds(
      parent,
      (child) => {
        GSPauseObject pauseObject = child.GetComponent<GSPauseObject>();
        if(pauseObject != null) {
          if(pauseObject.isSection && child != parent) {
            return false;
          }
          // Never goes below zero, so extra resumes don't offset a later pause; two pauses need
          // two resumes.
          if(pauseObject.pausedCounter > 0) {
            pauseObject.pausedCounter --;
          }
        }
        return true;
      }
    );
  }
}
