using UnityEngine;
using Spine;
using Spine.Unity;


//рекомендованный(автором) способ остановить анимацию при невидимом объекте
//не работает криво, и слишком много гемороя по созданию временных переменных
//поэтому пущен в ход грязный трюк - единственный вариант который нашел без рефакторинга
//!! fixed: используется только один компонент анимации на объект, поэтому RequireComponent
[RequireComponent(typeof(SkeletonAnimation))]
public class InvisibleDisabler : MonoBehaviour
{
    public bool ReinitOnEnable = false;

    private SkeletonAnimation skeletonAnimation;
    void Awake()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        if (!skeletonAnimation.GetComponent<MeshRenderer>().isVisible)
            OnBecameInvisible();
    }


    void OnBecameInvisible()
    {
        skeletonAnimation.enabled = false;
        if (skeletonAnimation.state != null && skeletonAnimation.state.GetCurrent(0) != null)
            skeletonAnimation.state.GetCurrent(0).trackTime = skeletonAnimation.state.GetCurrent(0).animation.Duration;
        if (ReinitOnEnable) skeletonAnimation.Initialize(true);


    }

    void OnBecameVisible()
    {
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.TimeScale = 1;
    }
}
