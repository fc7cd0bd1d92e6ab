using UnityEngine;

/// <summary>
/// 별 오브젝트 관련된 스크립트
/// </summary>
public class scrPreStar : MonoBehaviour {
    Vector2 _Vertor2Satr = Vector2.zero;

    float speed;

    /// <summary>
    /// Random.Range with int arguments picks a whole speed from 1 to 29; the upper bound is
    /// excluded.
    /// </summary>
    private void Start() {
        speed = Random.Range(1, 30);
    }
    /// <summary>
    /// 왼쪽, 오른쪽으로 움직이는데, 카메라가 더가므로 오브젝트는 같은 방향으로만 계속가도 
    /// 움직일 수 있다.
    /// </summary>
    private void Update() {
        // The direction starts at zero, so a star spawned between -25 and 25 stays still until it
        // reaches an edge, then turns back at each edge.
        if (transform.position.x >= 25) {
            _Vertor2Satr = Vector2.left;
        }
        else if (transform.position.x <= -25) {
            _Vertor2Satr = Vector2.right;
        }

        transform.Translate(_Vertor2Satr * speed * Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        // The star heals whichever runner touches it first and is destroyed right away, so it
        // restores HP only once; this heal has no cap at the table HP.
        if (coll.transform.tag == "Player") {
            var player = coll.GetComponent<scrRunPlayer>();
            player.floatHP = player.floatHP + 15;
            Destroy(gameObject);
        } else if (coll.transform.tag == "Enemy") {
            var enemy = coll.GetComponent<scrRunEnemy>();
            enemy.floatHP = enemy.floatHP + 15;
            Destroy(gameObject);
        }
    }
}
