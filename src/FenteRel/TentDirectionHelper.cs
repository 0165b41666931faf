/*
 * Shows an arrow, the first child, at the player's car pointing toward the nearest tent while
 * something is chained. The pickup event turns it on and picks the car and tent, and the collect
 * and break events hide it. Handlers are attached in OnEnable and removed in OnDisable, so a
 * disabled helper ignores these events.
 */
using FenteRel.CSD;
using UnityEngine;

namespace FenteRel
{
	public class TentDirectionHelper : MonoBehaviour
	{
		private OfflineModeGameManager m_OfflineModeGameManager;
		public OfflineModeGameManager OfflineModeGameManager
		{
			get
			{
				// Unity's bool test also treats a destroyed manager as missing, so it is looked up
				// again.
				if (!m_OfflineModeGameManager)
				{
					m_OfflineModeGameManager = Manager.GetManager<OfflineModeGameManager>();
				}
				return m_OfflineModeGameManager;
			}
		}

		public bool showDirection = false;
		public Transform targetCar;
		public Transform targetTent;
		public Vector3 offset;

		void OnEnable()
		{
			AnimalManager.onCamelPickUP += AnimalManager_onCamelPickUP;
			Draggable.onDraggableItemCollect += Draggable_onDraggableItemCollect;
			Draggable.onDraggableItemBreak += Draggable_onDraggableItemBreak;
		}
	
		void OnDisable()
		{
			AnimalManager.onCamelPickUP -= AnimalManager_onCamelPickUP;
			Draggable.onDraggableItemCollect -= Draggable_onDraggableItemCollect;
			Draggable.onDraggableItemBreak -= Draggable_onDraggableItemBreak;
		}

		private void AnimalManager_onCamelPickUP()
		{
			showDirection = true;
			targetCar = OfflineModeGameManager.offlineCar.transform;
			// The tent is chosen once at pickup and is not updated while driving.
			targetTent = OfflineModeGameManager.GetNearesetTent();
			transform.GetChild(0).gameObject.SetActive(true);
		}

		private void Draggable_onDraggableItemCollect(Vector3 position)
		{
			showDirection = false;
			transform.GetChild(0).gameObject.SetActive(false);
		}
		
		private void Draggable_onDraggableItemBreak()
		{
			showDirection = false;
			transform.GetChild(0).gameObject.SetActive(false);
		}

		void Update()
		{
			if (showDirection)
			{
				transform.position = targetCar.position + offset;
				transform.LookAt(targetTent);
				Vector3 angles = transform.eulerAngles;
				// Zeroing pitch and roll keeps only the yaw, so the arrow stays level.
				angles.x = 0;
				angles.z = 0;
				transform.eulerAngles = angles;
			}
		}
	}
}
