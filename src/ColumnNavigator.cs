/*
 * Drives gamepad and keyboard selection down a column of child buttons and across linked neighbour
 * columns. The focus action and the submit handler toggle isFocused, a static flag shared by every
 * column, while isCurrent marks the column that reads movement input. Entering focus disables the
 * system map category and switches InputRuler to its inventory state. Rows are kept as offsets
 * from the bottom of the active children, so a column that grows or shrinks, or a neighbour of a
 * different length, still lands near the same row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ColumnNavigator : MonoBehaviour {

	[ActionIdProperty(typeof(RewiredConsts.Action))]
	public int focusAction;
	public ColumnNavigator neighbourLeft;
	public ColumnNavigator neighbourRight;
	public LastInputPoller lastInputPoller;
	public bool highlightThings;
  public Color highlightColor;

	const int systemMapCategoryId = 2;

	Player player;
	Controller lastActiveController;
	float debounceTime = 0.2f;
	InputNormalizer inputNormalizer;
	static bool isFocused;
	bool isCurrent;
	float timePile;
	int lastIndex = -1;
	Collapser collapser;
	Transform cachedTransform;
	UnityEngine.Events.UnityAction refocusAction;

	void OnDisable() {
		// Releases focus held by this column so the controller maps and InputRuler state are
		// restored.
		if(isFocused && isCurrent) {
			ToggleFocus();
		}
	}

	void Start () {
		player = ReInput.players.GetPlayer(0);
		inputNormalizer = new InputNormalizer();
		collapser = GetComponent<Collapser>();
		cachedTransform = transform;
	  refocusAction = new UnityEngine.Events.UnityAction(ReturnFocus);
	  // When highlighting, every child needs an EventTrigger and a StackableButton; its sprite is
	  // tinted on pointer enter and reset to white on exit.
	  if(highlightThings) {
	    for(int i = 0; i < cachedTransform.childCount; ++i) {
	      Transform t = cachedTransform.GetChild(i);
	      EventTrigger et = t.GetComponent<EventTrigger>();
	      EventTrigger.Entry entry1 = new EventTrigger.Entry();
	      entry1.eventID = EventTriggerType.PointerEnter;
	      entry1.callback.AddListener((eventData) => { t.GetComponent<StackableButton>().thing.spriteRenderer.color = highlightColor; });
	      et.triggers.Add(entry1);
	      EventTrigger.Entry entry2 = new EventTrigger.Entry();
	      entry2.eventID = EventTriggerType.PointerExit;
	      entry2.callback.AddListener((eventData) => { t.GetComponent<StackableButton>().thing.spriteRenderer.color = Color.white; });
	      et.triggers.Add(entry2);
	    }
	  }
	}

	void Update () {
		if(focusAction != -1 && player.GetButtonDown(focusAction)) {
			if(!InputRuler.instance.IsActionAllowed(focusAction)) {
				return;
			}
			if(isFocused) {
				lastInputPoller.Pop();
			}
			lastInputPoller.Reset();
			ToggleFocus();
		} else if(isCurrent) {
			lastActiveController = ReInput.controllers.GetLastActiveController();
			if(lastActiveController == null) {
				return;
			}
			if(lastActiveController.type == ControllerType.Mouse) {
				lastInputPoller.Pop();
				lastInputPoller.Reset();
				ToggleFocus();
				if(!isFocused && highlightThings) {
				  RemoveHighlight();
				}
			} else {
				if(player.GetButtonDown(RewiredConsts.Action.Exit)) {
					lastInputPoller.Pop();
					lastInputPoller.Reset();
					ToggleFocus();
					if(highlightThings) {
            RemoveHighlight();
          }
				} else if(player.GetButtonDown(RewiredConsts.Action.Inventory)) {
				  // Inventory gives up the column's input without toggling, so the shared
				  // isFocused flag and the controller maps stay as they are.
				  isCurrent = false;
				  if(highlightThings) {
            RemoveHighlight();
          }
				} else if(timePile <= 0) {
					Vector2 axis = inputNormalizer.GetAxis2d(player, RewiredConsts.Action.MoveHorizontal, RewiredConsts.Action.MoveVertical);
					if(axis == Vector2.zero) {
						axis = inputNormalizer.GetAxis2d(player, RewiredConsts.Action.AimHorizontal, RewiredConsts.Action.AimVertical);
					}

					if(axis.x < 0 && neighbourLeft != null) {
						ToTheNeighbour(neighbourLeft);
					} else if(axis.x > 0 && neighbourRight != null) {
						ToTheNeighbour(neighbourRight);
					} else if(axis.y != 0) {
						// Positive y means up and lowers the index toward child 0. The int cast
						// truncates, so a y smaller than 1 in size passes dir 0, which keeps the
						// row but restarts the debounce.
						NavigateColumn(-(int)axis.y);
					}
				} else {
					timePile -= Time.deltaTime;
				}
			}
		}
	}

	public void ToggleFocus() {
		isFocused = !isFocused;
		isCurrent = isFocused;
		if(isFocused) {
			if(NavigateColumn()) {
  			ToggleControllerMaps(true);
			} else {
			  // A column with no active children cannot take focus, so the flip is undone.
			  isFocused = !isFocused;
		    isCurrent = isFocused;
		  }
		} else {
			ToggleControllerMaps(false);
		}
	}

	public bool IsCurrent() {
		return isCurrent;
	}

	void ToTheNeighbour(ColumnNavigator neighbour) {
		// Passes the selected row counted from the bottom. Example: 5 active with row 3 selected
		// sends 2; a neighbour with 4 active lands on row 2, and one with a single child lands on
		// row 0.
		if(neighbour.NavigateColumn(0, ActiveChildren() - GetSelectedIndex())) {
			isCurrent = false;
			neighbour.isCurrent = true;
			if(highlightThings) {
        RemoveHighlight();
      }
		}
	}

	void RemoveHighlight() {
    for(int i = 0; i < cachedTransform.childCount; ++i) {
      Transform t = cachedTransform.GetChild(i);
      if(t.gameObject.activeSelf) {
        t.GetComponent<StackableButton>().thing.spriteRenderer.color = Color.white;
      }
    }
	}

	Transform childTransform;
	bool NavigateColumn(int dir = 0, int selectedIndex = -1) {
		int activeChildren = ActiveChildren();
		if(activeChildren == 0) {
			return false;
		}
		timePile = debounceTime;
		if(selectedIndex == -1) {
		  selectedIndex = GetSelectedIndex();
		} else {
		  // A collapsed column always starts on its last active child.
		  if(collapser != null && collapser.isCollapsed) {
		    selectedIndex = activeChildren - 1;
		  } else {
		    selectedIndex = activeChildren - Mathf.Min(selectedIndex, activeChildren);
		  }
		}
		if(dir != 0) {
		  // On the last row, moving up unfolds a collapsed column and moving down collapses an
		  // open one instead of moving. Otherwise the row is clamped, so 4 active children at row
		  // 3 moving down stay at row 3.
		  if(activeChildren > 1 && collapser != null && collapser.isCollapsed && selectedIndex == activeChildren - 1 && dir < 0) {
		    collapser.UnfoldAnimated();
		  } else if(activeChildren > 1 && collapser != null && !collapser.isCollapsed && selectedIndex == activeChildren - 1 && dir > 0) {
		    collapser.CollapseAnimated();
		  } else {
  			selectedIndex += dir;
			  if(selectedIndex < 0) {
				  selectedIndex = 0;
			  } else if(selectedIndex > activeChildren - 1) {
				  selectedIndex = activeChildren - 1;
			  }
		  }
		}
		// Saved from the bottom so ReturnFocus can restore the row even if the number of children
		// changes meanwhile.
		lastIndex = activeChildren - selectedIndex;
		// GetChild counts inactive children too, so rows match only when the active children come
		// first.
		GameObject go = cachedTransform.GetChild(selectedIndex).gameObject;
		ReactWhenFocused rcf = go.GetComponent<ReactWhenFocused>();
		LongPress repeater = go.GetComponent<LongPress>();
		// Listeners are replaced so only this column's submit handler runs. It leaves focus,
		// invokes the child's LongPress click and passes ReturnFocus on through the refocus event.
		rcf.onSubmit.RemoveAllListeners();
		rcf.onSubmit.AddListener(() => {
		  ToggleFocus();
		  lastInputPoller.Push();
		  repeater.onClick.Invoke();
		  EventManager.TriggerEventOneArg("refocus", refocusAction);
		  if(highlightThings) {
        RemoveHighlight();
      }
		});
		StartCoroutine(SelectChildCoroutine(selectedIndex));
		if(highlightThings) {
      for(int i = 0; i < cachedTransform.childCount; ++i) {
        Transform t = cachedTransform.GetChild(i);
        if(t.gameObject.activeSelf) {
          t.GetComponent<StackableButton>().thing.spriteRenderer.color = (i == selectedIndex) ? highlightColor : Color.white;
        }
      }
    }
    return true;
	}

	/// <summary>
	/// Uses the same submit binding as NavigateColumn, but selects at once, without debounce,
	/// collapsing or highlighting.
	/// </summary>
	public void SelectChild(int index) {
    int activeChildren = ActiveChildren();
    lastIndex = activeChildren - index;
    GameObject go = cachedTransform.GetChild(index).gameObject;
    ReactWhenFocused rcf = go.GetComponent<ReactWhenFocused>();
    LongPress repeater = go.GetComponent<LongPress>();
    rcf.onSubmit.RemoveAllListeners();
    rcf.onSubmit.AddListener(() => {
      ToggleFocus();
      lastInputPoller.Push();
      repeater.onClick.Invoke();
      EventManager.TriggerEventOneArg("refocus", refocusAction);
      if(highlightThings) {
        RemoveHighlight();
      }
    });
    EventSystem.current.SetSelectedGameObject(cachedTransform.GetChild(index).gameObject);
  }

	IEnumerator SelectChildCoroutine(int index) {
		yield return new WaitForEndOfFrame();
		EventSystem.current.SetSelectedGameObject(cachedTransform.GetChild(index).gameObject);
	}

	void ReturnFocus() {
		lastInputPoller.Pop();
		int newIndex = ActiveChildren() - lastIndex;
		// Example: lastIndex 2 with 5 active children restores row 3; if fewer children than
		// lastIndex remain, the row clamps to 0.
		if(newIndex < 0) {
			newIndex = 0;
		}
		EventSystem.current.SetSelectedGameObject(cachedTransform.GetChild(newIndex).gameObject);
		ToggleFocus();
	}

	public int GetSelectedIndex() {
		int retVal = -1;
		int children = ActiveChildren();
		GameObject go = null;
		for(int i = 0; i < children; i++) {
			go = cachedTransform.GetChild(i).gameObject;
			// Later matches win. With no match the last active row is returned, so ToTheNeighbour
			// then sends an offset of 1.
			if(go == EventSystem.current.currentSelectedGameObject) {
				retVal = i;
			}
		}
		if(retVal == -1) {
			retVal = children - 1;
		}
		return retVal;
	}

	void ToggleControllerMaps(bool on) {
		// Category 2 maps are disabled while the column is focused and re-enabled when focus
		// leaves.
		player.controllers.maps.SetMapsEnabled(!on, systemMapCategoryId);
		InputRuler.instance.state = (on ? InputRuler.STATE_INVENTORY : InputRuler.STATE_DEFAULT);
	}

	public int ActiveChildren() {
		int activeChildren = 0;
		for(int i = 0; i < cachedTransform.childCount; i++) {
			if(cachedTransform.GetChild(i).gameObject.activeSelf) {
				activeChildren++;
			}
		}
		return activeChildren;
	}

}
