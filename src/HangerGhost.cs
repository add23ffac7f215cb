using UnityEngine;

public class HangerGhost : MonoBehaviour
{
    private Transform _transform;
    private Vector3 position;
    public Rigidbody2D Rigidbody2D;

    void OnEnable()
    {
        _transform = transform;
        position = transform.position;
    }

    void FixedUpdate()
    {
        //только если объект выведен за пределы анимации, то двигаем его
        if (_transform.localPosition != position)
        {
            Rigidbody2D.MovePosition(_transform.position);
            position = _transform.position;
        }
    }
}
