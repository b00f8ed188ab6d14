using UnityEngine;

public class Bat : MonoBehaviour {
	private bool prepared = false;  //控制棒球棒状态

	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown (0)) {  //如果鼠标按下……
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);  //定义射线
			RaycastHit hit;  //定义被照射到的物体
			if(Physics.Raycast (ray, out hit )) {  //投射射线，如果射线照射到物体
				if(hit.collider.name =="Workpiece") {  //如果照到的物体名称是Workpiece
					// The first click plays the wind-up and the next plays the strike,
					// alternating. The clip names must match the Animator states exactly.
					GetComponent<Animator>().Play(prepared? "Baseball bat hit" : "Baseball bat prepare");  //播放动作（三元表达式）
					prepared = !prepared;  //调转状态
				}
			}
		}
	}
}
