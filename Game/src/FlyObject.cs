/*
 * Moves a UI element around inside its parent RectTransform. Awake caches the element's
 * RectTransform. Start then adds a pointer-down trigger, places the element at a random spot and
 * picks a first target, in that order because target selection reads the position InitPosition
 * stores in lastRandomPos. The protected helpers scale by Time.deltaTime, so subclasses call them
 * once per frame to turn toward targetPos, move to it or orbit the parent's centre. Subclasses
 * call RandomTargetPosition to choose the next target and override OnPointerDown to react to taps.
 */
using UnityEngine;

public class FlyObject : MonoBehaviour {
	public GameObject SymbolPrefab;
	[HideInInspector]
	public Vector2 targetPos;
	protected RectTransform rec;
	protected UnityEngine.EventSystems.EventTrigger trigger;
	public float angleSpeed = 1.5f;
	public float moveSpeed = 80;
	public float rotateSpeed = 80;
	public float repeatTime = 3;
	Vector2 lastRandomPos; //上次随机位置

	void Awake(){
		rec = GetComponent<RectTransform> ();
	}

	public virtual void Start(){
		AddEventComponent ();
		InitPosition ();
		RandomTargetPosition ();
	}

	void AddEventComponent(){
		// The trigger routes PointerDown to the virtual OnPointerDown, so a subclass override
		// receives taps without registering its own listener.
		gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger> ();
		trigger = GetComponent<UnityEngine.EventSystems.EventTrigger> ();
		UnityEngine.EventSystems.EventTrigger.Entry onPointerDown = new UnityEngine.EventSystems.EventTrigger.Entry ();
		onPointerDown.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
		onPointerDown.callback.AddListener (OnPointerDown);
		trigger.triggers.Add (onPointerDown);
	}

	public virtual void OnPointerDown(UnityEngine.EventSystems.BaseEventData data){
		
	}

	void InitPosition(){
		float xRandom = Random.Range (-transform.parent.GetComponent<RectTransform> ().rect.width/2,transform.parent.GetComponent<RectTransform> ().rect.width/2);
		float yRandom = Random.Range (-transform.parent.GetComponent<RectTransform> ().rect.height/2,transform.parent.GetComponent<RectTransform> ().rect.height/2);
		// Random point over the parent's full extent scaled by 0.75: a 640x960 parent gives x in
		// [-240,240] and y in [-360,360].
		Vector2 initPos = new Vector2 (xRandom, yRandom) * 0.75f;
		rec.anchoredPosition = initPos;
		lastRandomPos = initPos;
	}

	protected void AdjustAngle(){
		Vector3 initPos = new Vector3(rec.anchoredPosition.x,rec.anchoredPosition.y,0);
		Vector3 raPos = new Vector3 (targetPos.x, targetPos.y, 0);
		Vector3 deltaPos = raPos - initPos;
		float vAngle = Mathf.Atan2 (deltaPos.normalized.y, deltaPos.normalized.x) * Mathf.Rad2Deg;
		// The lerp covers only a fraction Time.deltaTime*angleSpeed of the remaining turn per
		// call, about 0.025 at 60 fps with angleSpeed 1.5, so the element eases toward its target
		// heading.
		vAngle = Mathf.LerpAngle (rec.eulerAngles.z, vAngle, Time.deltaTime * angleSpeed);
		rec.eulerAngles = new Vector3 (0, 0, vAngle);
		print (vAngle);
	}

	protected void LookAtPoint(Vector3 point){
		Vector3 initPos = (Vector3)rec.anchoredPosition;
		Vector3 raPos = point;
		Vector3 deltaPos = raPos - initPos;
		// Vector3.Angle is unsigned (0 to 180) from straight up, so a point to the right is mapped
		// to 360 minus it: a point directly right gives 90, which becomes 270 and turns the
		// element's up side toward it.
		float vAngle = Vector3.Angle (Vector3.up.normalized,deltaPos.normalized);
		if (raPos.x > initPos.x) {
			vAngle = 360 - vAngle;
		}
		vAngle = Mathf.LerpAngle (rec.eulerAngles.z, vAngle, Time.deltaTime * angleSpeed);
		rec.eulerAngles = new Vector3 (0, 0, vAngle);
	}

	protected void MoveTowardTarget(float speed){
		// Speed is scaled by parent width relative to 640, so a 1280-wide parent doubles it and
		// moveSpeed 80 becomes 160 units per second; MoveTowards stops on targetPos without
		// overshooting.
		float adjustrSpeed = transform.parent.GetComponent<RectTransform>().rect.width / 640;
		speed = speed * adjustrSpeed;
		Vector2 crtP = rec.anchoredPosition;
		Vector2 tarP = targetPos;
		Vector2 newP = Vector2.MoveTowards (crtP, tarP, Time.deltaTime * speed);
		rec.anchoredPosition = newP;
	}

	protected void RotateAroundCenter(){
		Vector3 center = transform.parent.GetComponent<RectTransform> ().position;
		// Rotates both the element's position and its orientation about the parent's world
		// position, at rotateSpeed degrees per second.
		rec.RotateAround (center, Vector3.back, rotateSpeed * Time.deltaTime);	
	}

	protected void RandomTargetPosition(){
		float xRandom = 0f;
		float yRandom = 0f;
		float lastXPos = lastRandomPos.x;
		float lastYPos = lastRandomPos.y;
		// Random.Range(0,1000) returns 0 to 999, so modulo 4 picks each of the four cases with
		// equal chance.
		int xorRandomPos = Random.Range(0,1000) % 4;

		// Each corner band (|y| at least a quarter of the height) offers the other three corner
		// regions plus the middle band, never the corner it is in.
		if (-transform.parent.GetComponent<RectTransform> ().rect.width / 2 <= lastXPos && lastXPos <= 0 && transform.parent.GetComponent<RectTransform> ().rect.height / 4 <= lastYPos && lastYPos <= transform.parent.GetComponent<RectTransform> ().rect.height / 2) {
			switch (xorRandomPos) {
			case 0: 
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (0.25f,0.5f);
				break;
			case 1: 
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (-0.5f,-0.25f);
				break;
			case 2: 
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (-0.5f,-0.25f);
				break;
			case 3: 
				xRandom = Random.Range (-0.5f,0.5f);
				yRandom = Random.Range (-0.25f,0.25f);
				break;
			default:
				break;
			}
		} else if (0 <= lastXPos && lastXPos <= transform.parent.GetComponent<RectTransform> ().rect.width / 2 && transform.parent.GetComponent<RectTransform> ().rect.height / 4 <= lastYPos && lastYPos <= transform.parent.GetComponent<RectTransform> ().rect.height / 2) {
			switch (xorRandomPos) {
			case 0:
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (-0.5f,-0.25f);
				break;
			case 1: 
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (-0.5f,-0.25f);
				break;
			case 2: 
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (0.25f,0.5f);
				break;
			case 3: 
				xRandom = Random.Range (-0.5f,0.5f);
				yRandom = Random.Range (-0.25f,0.25f);
				break;
			}
		} else if(-transform.parent.GetComponent<RectTransform> ().rect.width / 2 <= lastXPos && lastXPos <= 0 && -transform.parent.GetComponent<RectTransform> ().rect.height / 2 <= lastYPos && lastYPos <= -transform.parent.GetComponent<RectTransform> ().rect.height / 4){
			switch (xorRandomPos) {
			case 0:
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (-0.5f,-0.25f);
				break;
			case 1:
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (0.25f,0.5f);
				break;
			case 2:
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (0.25f,0.5f);
				break;
			case 3:
				xRandom = Random.Range (-0.5f,0.5f);
				yRandom = Random.Range (-0.25f,0.25f);
				break;
			}
		}else if(0 <= lastXPos && lastXPos <= transform.parent.GetComponent<RectTransform> ().rect.width / 2 && -transform.parent.GetComponent<RectTransform> ().rect.height / 2 <= lastYPos && lastYPos <= -transform.parent.GetComponent<RectTransform> ().rect.height / 4) {
			switch (xorRandomPos) {
			case 0:
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (0.25f,0.5f);
				break;
			case 1:
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (0.25f,0.5f);
				break;
			case 2:
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (-0.5f,-0.25f);
				break;
			case 3:
				xRandom = Random.Range (-0.5f,0.5f);
				yRandom = Random.Range (-0.25f,0.25f);
				break;
			}
		}else{
			int random = Random.Range (0,1000)%5;
			if(random == 0){
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (0.25f,0.5f);	
			}else if(random == 1){
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (0.25f,0.5f);
			}else if(random == 2){
				xRandom = Random.Range (-0.5f,0f);
				yRandom = Random.Range (-0.5f,-0.25f);
			}else if(random == 3){
				xRandom = Random.Range (0f,0.5f);
				yRandom = Random.Range (-0.5f,-0.25f);
			}else{
				xRandom = Random.Range (-0.5f,0.5f);
				yRandom = Random.Range (-0.25f,0.25f);
			}
		}
		// Fractions are scaled by parent size and 0.7: xRandom 0.4 and yRandom 0.3 on 640x960 give
		// (179.2, 201.6). Because 201.6 is under h/4 = 240, the next call treats that target as
		// outside the corner bands; the same holds for any corner y fraction below about 0.357.
		Vector2 tarPos = new Vector2 (xRandom * transform.parent.GetComponent<RectTransform> ().rect.width, yRandom * transform.parent.GetComponent<RectTransform> ().rect.height) * 0.7f;
		targetPos = tarPos;
		lastRandomPos = tarPos;
	}
}
