/*
 * Opens a folder once on a leftward swipe while its selectable object is held for inspection, and
 * closes it when the object is put down. Swipe events are subscribed only from the selectable's
 * arrival at the selected pose until its return finishes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

		public class InterrogationRoom_File : MonoBehaviour
		{
			public Action OnPageTurned = null;
			private bool _HasTurnedPage = false;
			private bool _PerformingAction = false;

			[SerializeField] private InterrogationRoom_SelectableObject _SelectableObject = null;

			[SerializeField] private Animation _FileAnimation = null;

			// Use this for initialization
			private void Start ()
			{
				_SelectableObject.OnTransitionedToSelection += SubscribeToSwipe;
				_SelectableObject.OnTransitionedToUnSelected += UnSubscribeToSwipe;
			}

			private void SubscribeToSwipe()
			{
					GameInstance.Instance.ControllerSwipeEvent += HandleControllerSwipe;
			}

			private void UnSubscribeToSwipe()
			{
				_FileAnimation.Play("FolderClose");
				GameInstance.Instance.ControllerSwipeEvent -= HandleControllerSwipe;

			}

			public void HandleControllerSwipe(SwipeType inSwipeType)
			{
				// Only the first HorizontalNegative swipe counts; after it the page stays turned
				// and later swipes are ignored.
				if (!_HasTurnedPage)
				{
					switch (inSwipeType)
					{
						case SwipeType.HorizontalNegative:
							_HasTurnedPage = true;
							_FileAnimation.Play("FolderOpen");
							OnPageTurned.Invoke();
							break;

						case SwipeType.HorizontalPositive:
							break;
					}
				}
			}

			void OnDestroy()
			{
				_SelectableObject.OnTransitionedToSelection -= SubscribeToSwipe;
				_SelectableObject.OnTransitionedToUnSelected -= UnSubscribeToSwipe;
			}
		}
