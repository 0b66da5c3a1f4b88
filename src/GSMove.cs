using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Moves this object toward a target object, a single point or a list of points at a constant
/// speed, calling actionEndMove once when it arrives or when the target object becomes inactive.
/// </summary>
public class GSMove : MonoBehaviour {
  bool isMoving_ = false;
  GameObject destinationObject = null;
  List<Vector3> destinationPath = null;
  // скорость перемещения 
  public float speed;
  // вращать или нет в сторону движения
  public bool rotate;
  // действие по маршруту
  [NonSerialized]
  public Action<GSMove> actionEndMove;

  // статус перемещения
  public bool isMoving {
    get {
      return isMoving_;
    }
  }
  // update
  void Update() {
    if (isMoving) {
      List<Vector3> path = destinationPath;
      // если указан объект для назначения - 
      if (destinationObject != null) {
        // и объект отключился
        if (! destinationObject.activeSelf) {
          // останавливаем движение
          this.stop();
          // вызываем действие
          if (actionEndMove != null) {
            actionEndMove(this);
          }
        } else {
          // A followed object is chased at its current position each frame, so it is only reached
          // when it stays still long enough to be caught.
          path = new List<Vector3>() {
            destinationObject.transform.position
          };
        }
      }
      // если имеется конечный путь
      if (path != null) {
        // получаем дистанцию, которую за кадр можно пробежать
        float distance = speed * Time.deltaTime;
        // получаем текущую позицию
        Vector3 position = gameObject.transform.position;
        // перебираем пункты маршрута 
        while (path.Count > 0) {
          Vector3 walk = path[0];
          // получаем расстояние между текущей позицией и пунктом назначения
          float rest = (walk - position).magnitude;
          // если можем не дойти
          if (distance < rest) {
            // то двигаемся в сторону этой точки
            gameObject.transform.position =
              Vector3.MoveTowards(position, walk, distance);
            // если нужно вращать 
            if (rotate) {
              // получаем угол
              float angle = 57.29578f * Mathf.Atan2(
                walk.y - gameObject.transform.position.y,
                walk.x - gameObject.transform.position.x);
              // выставляем его
              gameObject.transform.eulerAngles =
                new Vector3(0, 0, angle);
            }
            // Rotation is only set while still short of a point, with zero degrees facing positive
            // x.
            break;
          }
          // иначе  запоминаем эту точку, как текущую
          position = walk;
          // удаляем ее
          path.RemoveAt(0);
          // дистанция уменьшается
          distance -= rest;
        }
        // если точки завершены
        if (path.Count == 0) {
          // останавливаем движение
          this.stop();
          // вызываем действие
          if (actionEndMove != null) {
            actionEndMove(this);
          }
        }
      }
    }
  }
  // запуск с привязкой к объекту
  public void moveToObject(GameObject gobject) {
    isMoving_ = true;
    destinationObject = gobject;
    destinationPath = null;
  }
  // запуск с созданием маршрута
  public void moveToPosition(Vector3 position) {
    isMoving_ = true;
    destinationObject = null;
    destinationPath = new List<Vector3>() {
      position
    };
  }
  // запуск по заранее созданному маршруту
  public void moveByPath(List<Vector3> path) {
    isMoving_ = true;
    destinationObject = null;
    destinationPath = path;
  }
  // остановка перемещения
  public void stop() {
    isMoving_ = false;
    destinationObject = null;
    destinationPath = null;
  }
}
