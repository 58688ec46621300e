/*
 * Lets other code hook into Unity's lifecycle, collision and trigger messages by assigning
 * delegates instead of writing a subclass. Each message method only invokes its matching callback
 * field. Every field starts as an empty lambda, so a message that arrives before a handler is
 * assigned does nothing.
 */
using UnityEngine;

public class FancyMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Assigning a field replaces the handler. Setting one to null makes the matching message throw
    /// when it is invoked.
    /// </summary>
    public System.Action AwakeCallback = () => { };
    public System.Action StartCallback = () => { };
    public System.Action UpdateCallback = () => { };
    public System.Action FixedUpdateCallback = () => { };

    public System.Action OnEnableCallback = () => { };
    public System.Action OnDisableCallback = () => { };

    public System.Action<Collision> OnCollisionEnterCallback = (Collision c) => { };
    public System.Action<Collision> OnCollisionStayCallback = (Collision c) => { };
    public System.Action<Collision> OnCollisionExitCallback = (Collision c) => { };

    public System.Action<Collider> OnTriggerEnterCallback = (Collider c) => { };
    public System.Action<Collider> OnTriggerStayCallback = (Collider c) => { };
    public System.Action<Collider> OnTriggerExitCallback = (Collider c) => { };

    /// <summary>
    /// The message methods are virtual. A subclass override that does not call base stops the
    /// callback from running.
    /// </summary>
    protected virtual void Awake()
    {
        AwakeCallback();
    }
    protected virtual void Start()
    {
        StartCallback();
    }
    protected virtual void Update()
    {
        UpdateCallback();
    }
    protected virtual void FixedUpdate()
    {
        FixedUpdateCallback();
    }

    protected virtual void OnEnable()
    {
        OnEnableCallback();
    }
    protected virtual void OnDisable()
    {
        OnDisableCallback();
    }

    protected virtual void OnCollisionEnter(Collision c)
    {
        OnCollisionEnterCallback(c);
    }
    protected virtual void OnCollisionStay(Collision c)
    {
        OnCollisionStayCallback(c);
    }
    protected virtual void OnCollisionExit(Collision c)
    {
        OnCollisionExitCallback(c);
    }

    protected virtual void OnTriggerEnter(Collider c)
    {
        OnTriggerEnterCallback(c);
    }

    protected virtual void OnTriggerStay(Collider c)
    {
        OnTriggerStayCallback(c);
    }

    protected virtual void OnTriggerExit(Collider c)
    {
        OnTriggerExitCallback(c);
    }
}
