/*
 * Three small components that forward UI pointer click, enter or exit events from the event system
 * to a UnityEvent set up in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ZS_OnPointerClick : ZS_MonoBehaviour, IPointerClickHandler
{
   public UnityEvent Callback = new UnityEvent();

   /// <summary>
   /// Implemented explicitly, so it can only be reached through the interface, as the event system
   /// calls it.
   /// </summary>
   void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
   {
      Callback.Invoke();
   }
}

public class ZS_OnPointerEnter : ZS_MonoBehaviour, IPointerEnterHandler
{
   public UnityEvent Callback = new UnityEvent();

   void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
   {
      Callback.Invoke();
   }
}

public class ZS_OnPointerExit : ZS_MonoBehaviour, IPointerExitHandler
{
   public UnityEvent Callback = new UnityEvent();

   void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
   {
      Callback.Invoke();
   }
}
