/*
 * Wraps Unity callbacks so that a caller can react to an engine message or an EventSystem event
 * with a delegate instead of writing a new MonoBehaviour. Each class forwards one callback to a
 * single handler stored by SetHandler. The handler gets the callback's argument, or nothing for
 * argument-less messages. Static helpers fetch the class from a GameObject, add it, or
 * fetch-or-add it, so the usual order is GetOrAddComponent and then SetHandler. Every callback
 * checks the handler for null first, so any callback that fires before SetHandler is dropped.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Shell
{
	/// <summary>
	/// Forwards OnBecameVisible, which Unity sends only when a Renderer on the same GameObject
	/// becomes visible to some camera; on an object without a Renderer the handler never runs.
	/// </summary>
	public class MsgOnBecameVisible : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		/// <summary>
		/// Holds at most one delegate; SetHandler overwrites it rather than chaining, so a second
		/// caller replaces the first, and passing null stops forwarding. Being protected, it can
		/// also be read or invoked by subclasses.
		/// </summary>
		protected Action _handler = null;
		
		public void SetHandler( Action t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Unity finds this message by name, so it can stay private; renaming it or changing its
		/// signature silently stops the handler from running. The null check keeps the callback a
		/// no-op until SetHandler has been called.
		/// </summary>
		void OnBecameVisible()
		{
			if( _handler != null )
				_handler();
		}

		/// <summary>
		/// Returns null when the component is absent, and throws NullReferenceException if go
		/// itself is null, as do the two helpers below.
		/// </summary>
		public static MsgOnBecameVisible GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnBecameVisible>();
		}
		/// <summary>
		/// Adds a new instance even if one already exists, so two calls give two components with
		/// separate handlers that both fire; GetOrAddComponent keeps it to one per object.
		/// </summary>
		public static MsgOnBecameVisible  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnBecameVisible>();
		}
		public static MsgOnBecameVisible  GetOrAddComponent( GameObject go )
		{
			MsgOnBecameVisible tmpComponent = go.GetComponent<MsgOnBecameVisible>();
			// The != here is Unity's overloaded comparison, so a component whose native object has
			// already been destroyed counts as missing and a fresh one is added.
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnBecameVisible>();
		}
	}
	/// <summary>
	/// Implements IBeginDragHandler, so the EventSystem rather than the engine message system calls
	/// OnBeginDrag; this needs an EventSystem in the scene and a raycaster that can hit this
	/// object.
	/// </summary>
	public class MsgOnBeginDrag : MonoBehaviour, IBeginDragHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Must stay public because it implements the interface; eventData is passed through
		/// unchanged, so the handler sees the pointer position and button that started the drag.
		/// </summary>
		public void OnBeginDrag( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnBeginDrag GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnBeginDrag>();
		}
		public static MsgOnBeginDrag  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnBeginDrag>();
		}
		public static MsgOnBeginDrag  GetOrAddComponent( GameObject go )
		{
			MsgOnBeginDrag tmpComponent = go.GetComponent<MsgOnBeginDrag>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnBeginDrag>();
		}
	}
	/// <summary>
	/// Receives ICancelHandler calls, which the EventSystem sends to the currently selected object
	/// when the cancel input is pressed, not to the object under the pointer.
	/// </summary>
	public class MsgOnCancel : MonoBehaviour, ICancelHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<BaseEventData> _handler = null;
		
		public void SetHandler( Action<BaseEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// The argument is plain BaseEventData, so the handler gets no pointer position, only data
		/// such as the input module and the selected object.
		/// </summary>
		public void OnCancel( BaseEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnCancel GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnCancel>();
		}
		public static MsgOnCancel  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnCancel>();
		}
		public static MsgOnCancel  GetOrAddComponent( GameObject go )
		{
			MsgOnCancel tmpComponent = go.GetComponent<MsgOnCancel>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnCancel>();
		}
	}
	/// <summary>
	/// OnCollisionEnter fires during the 3D physics step when contact starts; at least one of the
	/// two colliders needs a non-kinematic Rigidbody for Unity to send it.
	/// </summary>
	public class MsgOnCollisionEnter : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<Collision> _handler = null;
		
		public void SetHandler( Action<Collision> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// collisionInfo goes straight to the handler and carries the other collider, the contact
		/// points and the relative velocity of the hit.
		/// </summary>
		void OnCollisionEnter(Collision collisionInfo)
		{
			if( _handler != null )
				_handler(collisionInfo);
		}

		public static MsgOnCollisionEnter GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnCollisionEnter>();
		}
		public static MsgOnCollisionEnter  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnCollisionEnter>();
		}
		public static MsgOnCollisionEnter  GetOrAddComponent( GameObject go )
		{
			MsgOnCollisionEnter tmpComponent = go.GetComponent<MsgOnCollisionEnter>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnCollisionEnter>();
		}
	}
	/// <summary>
	/// The 2D counterpart of MsgOnCollisionEnter; it reacts only to Physics2D colliders, so a 3D
	/// Collider on the same object never triggers it.
	/// </summary>
	public class MsgOnCollisionEnter2D : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<Collision2D> _handler = null;
		
		public void SetHandler( Action<Collision2D> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// coll is a Collision2D, not a Collision, so a handler written for MsgOnCollisionEnter
		/// needs a different delegate type to be used here.
		/// </summary>
		void OnCollisionEnter2D(Collision2D coll)
		{
			if( _handler != null )
				_handler(coll);
		}

		public static MsgOnCollisionEnter2D GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnCollisionEnter2D>();
		}
		public static MsgOnCollisionEnter2D  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnCollisionEnter2D>();
		}
		public static MsgOnCollisionEnter2D  GetOrAddComponent( GameObject go )
		{
			MsgOnCollisionEnter2D tmpComponent = go.GetComponent<MsgOnCollisionEnter2D>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnCollisionEnter2D>();
		}
	}
	/// <summary>
	/// Forwards OnCollisionExit, sent once when two 3D colliders that were touching separate; with
	/// MsgOnCollisionEnter it brackets one contact.
	/// </summary>
	public class MsgOnCollisionExit : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<Collision> _handler = null;
		
		public void SetHandler( Action<Collision> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// The Collision argument describes the contact that has just ended.
		/// </summary>
		void OnCollisionExit(Collision collisionInfo)
		{
			if( _handler != null )
				_handler(collisionInfo);
		}

		public static MsgOnCollisionExit GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnCollisionExit>();
		}
		public static MsgOnCollisionExit  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnCollisionExit>();
		}
		public static MsgOnCollisionExit  GetOrAddComponent( GameObject go )
		{
			MsgOnCollisionExit tmpComponent = go.GetComponent<MsgOnCollisionExit>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnCollisionExit>();
		}
	}
	/// <summary>
	/// 2D exit counterpart, sent when contact between Physics2D colliders ends.
	/// </summary>
	public class MsgOnCollisionExit2D : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<Collision2D> _handler = null;
		
		public void SetHandler( Action<Collision2D> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Same null-guarded pass-through as the 2D enter callback, with the Collision2D for the
		/// contact that ended.
		/// </summary>
		void OnCollisionExit2D(Collision2D coll)
		{
			if( _handler != null )
				_handler(coll);
		}

		public static MsgOnCollisionExit2D GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnCollisionExit2D>();
		}
		public static MsgOnCollisionExit2D  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnCollisionExit2D>();
		}
		public static MsgOnCollisionExit2D  GetOrAddComponent( GameObject go )
		{
			MsgOnCollisionExit2D tmpComponent = go.GetComponent<MsgOnCollisionExit2D>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnCollisionExit2D>();
		}
	}
	/// <summary>
	/// OnCollisionStay is sent on every physics step while contact lasts, so the handler can run
	/// many times per second for one touch.
	/// </summary>
	public class MsgOnCollisionStay : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<Collision> _handler = null;
		
		public void SetHandler( Action<Collision> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Runs on the fixed physics timestep rather than per rendered frame, so its call rate
		/// follows Time.fixedDeltaTime; for example, at 0.02 that is up to 50 calls per second per
		/// contact.
		/// </summary>
		void OnCollisionStay(Collision collisionInfo)
		{
			if( _handler != null )
				_handler(collisionInfo);
		}

		public static MsgOnCollisionStay GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnCollisionStay>();
		}
		public static MsgOnCollisionStay  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnCollisionStay>();
		}
		public static MsgOnCollisionStay  GetOrAddComponent( GameObject go )
		{
			MsgOnCollisionStay tmpComponent = go.GetComponent<MsgOnCollisionStay>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnCollisionStay>();
		}
	}
	/// <summary>
	/// 2D stay counterpart, also called on each physics step while the Physics2D colliders keep
	/// touching.
	/// </summary>
	public class MsgOnCollisionStay2D : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<Collision2D> _handler = null;
		
		public void SetHandler( Action<Collision2D> t )
		{
			this._handler = t;
		}
		
		void OnCollisionStay2D(Collision2D coll)
		{
			if( _handler != null )
				_handler(coll);
		}

		public static MsgOnCollisionStay2D GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnCollisionStay2D>();
		}
		public static MsgOnCollisionStay2D  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnCollisionStay2D>();
		}
		public static MsgOnCollisionStay2D  GetOrAddComponent( GameObject go )
		{
			MsgOnCollisionStay2D tmpComponent = go.GetComponent<MsgOnCollisionStay2D>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnCollisionStay2D>();
		}
	}
	/// <summary>
	/// OnControllerColliderHit comes from a CharacterController on this GameObject, during its Move
	/// call, when the move runs into a collider; plain Rigidbody collisions do not trigger it.
	/// </summary>
	public class MsgOnControllerColliderHit : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<ControllerColliderHit> _handler = null;
		
		public void SetHandler( Action<ControllerColliderHit> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// hit gives the collider struck, the contact point and normal, and the direction of the
		/// move.
		/// </summary>
		void OnControllerColliderHit(ControllerColliderHit hit)
		{
			if( _handler != null )
				_handler(hit);
		}

		public static MsgOnControllerColliderHit GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnControllerColliderHit>();
		}
		public static MsgOnControllerColliderHit  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnControllerColliderHit>();
		}
		public static MsgOnControllerColliderHit  GetOrAddComponent( GameObject go )
		{
			MsgOnControllerColliderHit tmpComponent = go.GetComponent<MsgOnControllerColliderHit>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnControllerColliderHit>();
		}
	}
	/// <summary>
	/// IDeselectHandler is called on the selected object when the EventSystem's selection moves
	/// away from it.
	/// </summary>
	public class MsgOnDeselect : MonoBehaviour, IDeselectHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<BaseEventData> _handler = null;
		
		public void SetHandler( Action<BaseEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// As with MsgOnCancel, the handler receives only BaseEventData.
		/// </summary>
		public void OnDeselect( BaseEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnDeselect GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnDeselect>();
		}
		public static MsgOnDeselect  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnDeselect>();
		}
		public static MsgOnDeselect  GetOrAddComponent( GameObject go )
		{
			MsgOnDeselect tmpComponent = go.GetComponent<MsgOnDeselect>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnDeselect>();
		}
	}
	/// <summary>
	/// Forwards OnDestroy, which Unity calls when this component or its GameObject is destroyed,
	/// including on scene unload, and only if the GameObject was active at some point.
	/// </summary>
	public class MsgOnDestroy : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler( Action t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// A destroyed component gets no further messages, so this handler runs at most once per
		/// component.
		/// </summary>
		void OnDestroy()
		{
			if( _handler != null )
				_handler();
		}

		public static MsgOnDestroy GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnDestroy>();
		}
		public static MsgOnDestroy  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnDestroy>();
		}
		public static MsgOnDestroy  GetOrAddComponent( GameObject go )
		{
			MsgOnDestroy tmpComponent = go.GetComponent<MsgOnDestroy>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnDestroy>();
		}
	}
	/// <summary>
	/// OnDisable runs when the component or its GameObject is disabled and also just before
	/// destruction, so this handler can run together with the one on MsgOnDestroy.
	/// </summary>
	public class MsgOnDisable : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler( Action t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Argument-less, like MsgOnBecameVisible; the null check drops the call if no handler is
		/// set yet.
		/// </summary>
		void OnDisable()
		{
			if( _handler != null )
				_handler();
		}

		public static MsgOnDisable GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnDisable>();
		}
		public static MsgOnDisable  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnDisable>();
		}
		public static MsgOnDisable  GetOrAddComponent( GameObject go )
		{
			MsgOnDisable tmpComponent = go.GetComponent<MsgOnDisable>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnDisable>();
		}
	}
	/// <summary>
	/// IDragHandler is called repeatedly while the pointer moves during a drag, after OnBeginDrag
	/// has run.
	/// </summary>
	public class MsgOnDrag : MonoBehaviour, IDragHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Fires per pointer movement, not per frame, and eventData.delta reports the move since
		/// the previous call.
		/// </summary>
		public void OnDrag( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnDrag GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnDrag>();
		}
		public static MsgOnDrag  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnDrag>();
		}
		public static MsgOnDrag  GetOrAddComponent( GameObject go )
		{
			MsgOnDrag tmpComponent = go.GetComponent<MsgOnDrag>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnDrag>();
		}
	}
	/// <summary>
	/// IDropHandler is called on the object under the pointer when a drag ends over it, usually a
	/// different object from the one that got OnBeginDrag.
	/// </summary>
	public class MsgOnDrop : MonoBehaviour, IDropHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// eventData.pointerDrag names the object that was being dragged.
		/// </summary>
		public void OnDrop( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnDrop GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnDrop>();
		}
		public static MsgOnDrop  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnDrop>();
		}
		public static MsgOnDrop  GetOrAddComponent( GameObject go )
		{
			MsgOnDrop tmpComponent = go.GetComponent<MsgOnDrop>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnDrop>();
		}
	}
	/// <summary>
	/// Unity calls OnEnable from inside AddComponent when the GameObject is active, before
	/// AddComponent returns, so that first call happens while _handler is still null and is lost;
	/// only later enables reach a handler set afterwards.
	/// </summary>
	public class MsgOnEnable : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler( Action t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// The null check is what keeps that first call, made during AddComponent, from throwing.
		/// </summary>
		void OnEnable()
		{
			if( _handler != null )
				_handler();
		}

		public static MsgOnEnable GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnEnable>();
		}
		public static MsgOnEnable  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnEnable>();
		}
		public static MsgOnEnable  GetOrAddComponent( GameObject go )
		{
			MsgOnEnable tmpComponent = go.GetComponent<MsgOnEnable>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnEnable>();
		}
	}
	/// <summary>
	/// IEndDragHandler is called on the object where the drag began once the drag ends, pairing
	/// with MsgOnBeginDrag on the same object.
	/// </summary>
	public class MsgOnEndDrag : MonoBehaviour, IEndDragHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// eventData still holds the final pointer position at release.
		/// </summary>
		public void OnEndDrag( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnEndDrag GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnEndDrag>();
		}
		public static MsgOnEndDrag  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnEndDrag>();
		}
		public static MsgOnEndDrag  GetOrAddComponent( GameObject go )
		{
			MsgOnEndDrag tmpComponent = go.GetComponent<MsgOnEndDrag>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnEndDrag>();
		}
	}
	/// <summary>
	/// IInitializePotentialDragHandler is called when a drag target is found on pointer down,
	/// before the drag threshold is crossed and OnBeginDrag runs, so it also fires for presses that
	/// never become drags.
	/// </summary>
	public class MsgOnInitializePotentialDrag : MonoBehaviour, IInitializePotentialDragHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// The handler sees eventData before any drag state is set up.
		/// </summary>
		public void OnInitializePotentialDrag( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnInitializePotentialDrag GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnInitializePotentialDrag>();
		}
		public static MsgOnInitializePotentialDrag  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnInitializePotentialDrag>();
		}
		public static MsgOnInitializePotentialDrag  GetOrAddComponent( GameObject go )
		{
			MsgOnInitializePotentialDrag tmpComponent = go.GetComponent<MsgOnInitializePotentialDrag>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnInitializePotentialDrag>();
		}
	}
	/// <summary>
	/// IMoveHandler is called on the selected object for navigation input such as arrow keys or a
	/// gamepad stick.
	/// </summary>
	public class MsgOnMove : MonoBehaviour, IMoveHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<AxisEventData> _handler = null;
		
		public void SetHandler( Action<AxisEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// AxisEventData carries moveDir and moveVector for the direction pressed.
		/// </summary>
		public void OnMove( AxisEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnMove GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnMove>();
		}
		public static MsgOnMove  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnMove>();
		}
		public static MsgOnMove  GetOrAddComponent( GameObject go )
		{
			MsgOnMove tmpComponent = go.GetComponent<MsgOnMove>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnMove>();
		}
	}
	/// <summary>
	/// OnParticleCollision is sent both to the GameObject holding the particle system and to the
	/// GameObject it hits, with other naming the opposite side; it needs collision messages turned
	/// on in the particle system's Collision module.
	/// </summary>
	public class MsgOnParticleCollision : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<GameObject> _handler = null;
		
		public void SetHandler( Action<GameObject> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// other is a GameObject, not a Collision, so the handler gets no contact points from this
		/// call.
		/// </summary>
		void OnParticleCollision(GameObject other)
		{
			if( _handler != null )
				_handler(other);
		}

		public static MsgOnParticleCollision GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnParticleCollision>();
		}
		public static MsgOnParticleCollision  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnParticleCollision>();
		}
		public static MsgOnParticleCollision  GetOrAddComponent( GameObject go )
		{
			MsgOnParticleCollision tmpComponent = go.GetComponent<MsgOnParticleCollision>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnParticleCollision>();
		}
	}
	/// <summary>
	/// IPointerClickHandler fires when press and release happen on the same object;
	/// eventData.clickCount counts rapid repeated clicks.
	/// </summary>
	public class MsgOnPointerClick : MonoBehaviour, IPointerClickHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Passes the click's PointerEventData unchanged, including which button was used.
		/// </summary>
		public void OnPointerClick( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnPointerClick GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnPointerClick>();
		}
		public static MsgOnPointerClick  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnPointerClick>();
		}
		public static MsgOnPointerClick  GetOrAddComponent( GameObject go )
		{
			MsgOnPointerClick tmpComponent = go.GetComponent<MsgOnPointerClick>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnPointerClick>();
		}
	}
	/// <summary>
	/// IPointerDownHandler is called on press; having it on an object also lets that object receive
	/// pointer up events.
	/// </summary>
	public class MsgOnPointerDown : MonoBehaviour, IPointerDownHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		public void OnPointerDown( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnPointerDown GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnPointerDown>();
		}
		public static MsgOnPointerDown  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnPointerDown>();
		}
		public static MsgOnPointerDown  GetOrAddComponent( GameObject go )
		{
			MsgOnPointerDown tmpComponent = go.GetComponent<MsgOnPointerDown>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnPointerDown>();
		}
	}
	/// <summary>
	/// IPointerEnterHandler is called when the pointer moves over this object's raycast target.
	/// </summary>
	public class MsgOnPointerEnter : MonoBehaviour, IPointerEnterHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		public void OnPointerEnter( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnPointerEnter GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnPointerEnter>();
		}
		public static MsgOnPointerEnter  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnPointerEnter>();
		}
		public static MsgOnPointerEnter  GetOrAddComponent( GameObject go )
		{
			MsgOnPointerEnter tmpComponent = go.GetComponent<MsgOnPointerEnter>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnPointerEnter>();
		}
	}
	/// <summary>
	/// IPointerExitHandler is the counterpart, called when the pointer leaves the object that got
	/// the enter event.
	/// </summary>
	public class MsgOnPointerExit : MonoBehaviour, IPointerExitHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		public void OnPointerExit( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnPointerExit GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnPointerExit>();
		}
		public static MsgOnPointerExit  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnPointerExit>();
		}
		public static MsgOnPointerExit  GetOrAddComponent( GameObject go )
		{
			MsgOnPointerExit tmpComponent = go.GetComponent<MsgOnPointerExit>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnPointerExit>();
		}
	}
	/// <summary>
	/// Unity sends OnPointerUp only to an object that also handles pointer down, so this component
	/// usually needs MsgOnPointerDown or another IPointerDownHandler on the same GameObject.
	/// </summary>
	public class MsgOnPointerUp : MonoBehaviour, IPointerUpHandler
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action<PointerEventData> _handler = null;
		
		public void SetHandler( Action<PointerEventData> t )
		{
			this._handler = t;
		}
		
		public void OnPointerUp( PointerEventData eventData )
		{
			if( _handler != null )
				_handler(eventData);
		}

		public static MsgOnPointerUp GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnPointerUp>();
		}
		public static MsgOnPointerUp  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnPointerUp>();
		}
		public static MsgOnPointerUp  GetOrAddComponent( GameObject go )
		{
			MsgOnPointerUp tmpComponent = go.GetComponent<MsgOnPointerUp>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnPointerUp>();
		}
	}
	/// <summary>
	/// OnPostRender is called only on a GameObject with a Camera, after that camera finishes
	/// rendering, and only in the built-in render pipeline.
	/// </summary>
	public class MsgOnPostRender : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler( Action t )
		{
			this._handler = t;
		}
		
		/// <summary>
		/// Runs once each time this camera renders, with no argument passed to the handler.
		/// </summary>
		void OnPostRender()
		{
			if( _handler != null )
				_handler();
		}

		public static MsgOnPostRender GetComponent( GameObject go )
		{
			return go.GetComponent<MsgOnPostRender>();
		}
		public static MsgOnPostRender  AddComponent( GameObject go )
		{
			return go.AddComponent<MsgOnPostRender>();
		}
		public static MsgOnPostRender  GetOrAddComponent( GameObject go )
		{
			MsgOnPostRender tmpComponent = go.GetComponent<MsgOnPostRender>();
			if( tmpComponent != null )
				return tmpComponent;		
			return go.AddComponent<MsgOnPostRender>();
		}
	}
}
