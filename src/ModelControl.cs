/*
 * Lets the player scale, move and spin a model kept anchored in front of the main camera. Each
 * fixed step rebuilds the scale from m_followScale and the world position from m_newPosToCamera,
 * an offset in camera axes, so input only edits those values or rotates the transform. In the
 * editor, keys stand in for gestures. On device, one finger spins the model through RotateModel,
 * and two fingers either pinch to scale or drag and twist through MoveModel and GetVector2Angle,
 * as chosen by IsEnLarge. OnEnable stores the local pose and aims the model from the camera, and
 * OnDisable writes that pose back.
 */
using UnityEngine;

public class ModelControl : MonoBehaviour
{

	//在editor调试时可以操作
	public bool isEditor = true;
	
	//当m_isCmeraCanRotate=true时有效，根据陀螺仪设置控制模型
	public bool m_isCmeraRotate;
	
	//初始化按钮放大倍数
	public float m_startScale = 1f;
	//当前放大倍数
	public float m_followScale = 1f;
	
	//控制模型使其正确朝向屏幕
	public Vector3 m_changeRotation = new Vector3(-180, 0, 0);
	
	//扫描到图片时模型初始位置
	public Vector3 m_oldPosToCamera;
	//模型离镜头的距离
	public Vector3 m_newPosToCamera;
	//模型初始化朝向
	public Vector3 m_startRotation;
	
	//通过脚本修改标记使模型不能旋转到能看见此模型的底部
	private bool m_canLookDownSide = true;
	
	//标示控制模型
	public static bool canModelInControl = true;

	//是否允许通过一个手指旋转物体
	public bool _aFingerRotate = true;
	//当两个手指靠近或分开时，是否允许进行缩放
	public bool _isScale = true;
	//是否允许两个手指同时向一个方向滑动使物体沿XY平面移动
	public bool _isMove = true;
	//是否允许通过两个手指旋转改变物体朝向
	public bool _twoFingerRoatae = true;
	//旋转速度
	public int m_xSpeed = 100;
	//移动速度
	public int m_ySpeed = 100;
	//X/Y平面内旋转的速度
	public int m_zSpeed = 100;
	//缩放因子[0~1]，[1,+无穷大)
	public static float _scaleLimit = 8.0f ;
	//平滑移动物体的参数，参数的范围为(0,无穷大)
	public static float _moveSensitive = 7.0f ;
	//手指每次缩放的缩放因子（一般不改变）
	public Vector3 _scaleFactor = Vector3.one;
	/// <summary>
	/// Local pose captured in OnEnable and restored in OnDisable.
	/// </summary>
	private Vector3 initPosition = Vector3.zero, initRotation = Vector3.zero;
	/// <summary>
	/// m_followScale as it was at enable time; resetPos and OnDisable return to it.
	/// </summary>
	private float initScale = 0.0f;
	/// <summary>
	/// Previous screen positions of the two touches, compared with the current ones to tell pinch,
	/// drag and twist apart.
	/// </summary>
	private Vector2 m_oPos1 = Vector2.one;
	private Vector2 m_oPos2 = Vector2.zero;
	/// <summary>
	/// Finger-to-finger vectors of the previous and the current frame.
	/// </summary>
	private Vector2 m_from = Vector2.zero, m_to = Vector2.zero;
	private float m_angle = 0.0f;

	private void OnEnable()
	{
		// Each showing starts again at the scan-time offset, dropping any earlier drag.
		m_newPosToCamera = m_oldPosToCamera;
		
		initPosition = transform.localPosition;
		initRotation = transform.localRotation.eulerAngles;
		initScale = m_followScale;

		// The model first copies the camera's orientation, then turns by m_startRotation about the
		// camera's right, up and forward axes in that order; the front camera uses
		// m_changeRotation instead.
		if (Camera.main != null)
		{
			transform.eulerAngles = Camera.main.transform.eulerAngles;
		}

		if (Camera.main != null)
		{
			if (!KeepCameraFocus.m_isFrontCamera)
			{
				transform.Rotate(Camera.main.transform.right, m_startRotation.x, Space.Self);
				transform.Rotate(Camera.main.transform.up, m_startRotation.y, Space.Self);
				transform.Rotate(Camera.main.transform.forward, m_startRotation.z, Space.Self);
			}
			else
			{
				transform.Rotate(Camera.main.transform.right, m_changeRotation.x, Space.Self);
				transform.Rotate(Camera.main.transform.up, m_changeRotation.y, Space.Self);
				transform.Rotate(Camera.main.transform.forward, m_changeRotation.z, Space.Self);
			}
		}

		if (m_isCmeraRotate)
		{
			// The sensor script is switched on only when the current target's name matches this
			// model's parent, so the model needs a parent here.
			if (GameManager.m_target != null && GameManager.m_target.name == transform.parent.name)
			{
				GSensorContoller sensor = GetComponent<GSensorContoller>();
				if (sensor != null)
				{
					sensor.enabled = true;
				}
			}
		}
	}

	private void OnDisable()
	{
		transform.localPosition = initPosition;
		transform.localRotation = Quaternion.Euler(initRotation);
		// Scale goes back to m_startScale, while m_followScale returns to the value captured at
		// enable.
		transform.localScale = Vector3.one*m_startScale;
		m_followScale = initScale;

		if (m_isCmeraRotate)
		{
			GSensorContoller sensor = GetComponent<GSensorContoller>();
			if (sensor != null)
			{
				sensor.enabled = false;
			}
		}

		// Stops the first AudioSource found on this object or its children.
		if (GetComponentInChildren<AudioSource>())
		{
			GetComponentInChildren<AudioSource>().Stop();
		}
	}

	public void resetPos()
	{
		// Position and scale are reset through the fields FixedUpdate reads rather than on the
		// transform, and the orientation is rebuilt as in OnEnable.
		m_newPosToCamera = m_oldPosToCamera;
		m_followScale = initScale;
		if (Camera.main != null)
		{
			transform.eulerAngles = Camera.main.transform.eulerAngles;

			if (!KeepCameraFocus.m_isFrontCamera)
			{
				transform.Rotate(Camera.main.transform.right, m_startRotation.x, Space.Self);
				transform.Rotate(Camera.main.transform.up, m_startRotation.y, Space.Self);
				transform.Rotate(Camera.main.transform.forward, m_startRotation.z, Space.Self);
			}
			else
			{
				transform.Rotate(Camera.main.transform.right, m_changeRotation.x, Space.Self);
				transform.Rotate(Camera.main.transform.up, m_changeRotation.y, Space.Self);
				transform.Rotate(Camera.main.transform.forward, m_changeRotation.z, Space.Self);
			}
		}
	}
	
	private void FixedUpdate()
	{
		// Scale is rewritten every step from m_followScale, so gestures change that field rather
		// than the transform; with the front camera the z axis is negated to mirror the model.
		if (!KeepCameraFocus.m_isFrontCamera)
		{
			transform.localScale = Vector3.one*m_followScale;
		}
		else
		{
			transform.localScale = new Vector3(1.0f, 1.0f, -1.0f)*m_followScale;
		}

		if (Camera.main != null)
		{
			// Offset is in camera axes: x along right, y along up, z along forward. For example,
			// (0, 0, 20) keeps the model 20 units straight ahead however the camera moves.
			transform.position = Camera.main.transform.position + Camera.main.transform.forward*m_newPosToCamera.z + Camera.main.transform.right*m_newPosToCamera.x + Camera.main.transform.up*m_newPosToCamera.y;
		}
		 
		//控制模型
		if (Application.isEditor)
		{
			//控制模型动态缩放
			if (Input.GetKey(KeyCode.Q))
			{
				// Q shrinks by 1 per second with no lower bound here; the 0.01 to 10 clamp further
				// down applies only after a two-finger move.
				m_followScale -= 1*Time.deltaTime;
			}

			//通过键盘模拟双指滑动效果
			if (Input.GetKey(KeyCode.W))
			{
				transform.RotateAround(transform.position, Vector3.up, -0.1f*Time.deltaTime*m_xSpeed);
			}
			if (Input.GetKey(KeyCode.E))
			{
				m_newPosToCamera.x += 0.1f*m_newPosToCamera.z/20*_moveSensitive*Time.deltaTime;
			}
			
			// With isEditor set, the orientation is rebuilt from the camera every step, so any
			// rotation made earlier in the step does not last.
			if (isEditor)
			{
				if (!KeepCameraFocus.m_isFrontCamera)
				{
					if (Camera.main != null)
					{
						transform.eulerAngles = Camera.main.transform.eulerAngles;
						transform.Rotate(Camera.main.transform.right, m_startRotation.x, Space.Self);
						transform.Rotate(Camera.main.transform.up, m_startRotation.y, Space.Self);
						transform.Rotate(Camera.main.transform.forward, m_startRotation.z, Space.Self);
					}
				}
				else
				{
					if (Camera.main != null)
					{
						transform.eulerAngles = Camera.main.transform.eulerAngles;
						transform.Rotate(Camera.main.transform.right, m_changeRotation.x, Space.Self);
						transform.Rotate(Camera.main.transform.up, m_changeRotation.y, Space.Self);
						transform.Rotate(Camera.main.transform.forward, m_changeRotation.z, Space.Self);
					}
				}
			}
		}
		else
		{
			if (canModelInControl)
			{
				if (Input.touchCount == 1)
				{
					//单指旋转				
					if (Input.GetTouch(0).phase == TouchPhase.Moved)
					{
						RotateModel();
					}
				}
				else if (Input.touchCount > 1)
				{
					// A new two-finger gesture starts from its own touches, not the last gesture's.
					if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
					{
						m_oPos1 = Input.GetTouch(0).position;
						m_oPos2 = Input.GetTouch(1).position;
					}
					if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
					{
						Vector2 tempPos1 = Input.GetTouch(0).position;
						Vector2 tempPos2 = Input.GetTouch(1).position;
						// m_oPos1/m_oPos2 hold the previous frame's touches, or where the gesture began.
						m_from = m_oPos2 - m_oPos1;
						m_to = tempPos2 - tempPos1;
						// Case 1 shrinks and case 2 grows at 0.7 per second; 0 means the spread
						// barely changed, so the fingers count as a drag plus a twist.
						switch (IsEnLarge(m_from, m_to))
						{
							case 1:
              				    //判断为缩小，则需重新计算m_scaleFactor
	                            m_followScale -= 0.7f*Time.deltaTime;
	                            break;
							
						    case 2:
								//判断为放大，则需重新计算m_scaleFactor
								m_followScale += 0.7f*Time.deltaTime;
						    	break;
							
						    case 0:
						    	//双手指移动和双指旋转同时Update
						    	MoveModel();
						    	if (_twoFingerRoatae)
						    	{
						    		// m_angle is in radians. For example, 0.02 rad with a 0.02 s
						    		// step and m_zSpeed 100 gives 0.02*50*0.02*100 = 2 degrees
						    		// about the camera's forward axis, reversed for the front
						    		// camera.
						    		m_angle = GetVector2Angle(m_from, m_to);
								    if (Camera.main != null)
								    {
								    	if (!KeepCameraFocus.m_isFrontCamera)
								    	{
										    transform.Rotate(Camera.main.transform.forward, m_angle*50*Time.deltaTime*m_zSpeed, Space.World);
								    	}
								    	else
								    	{
										    transform.Rotate(Camera.main.transform.forward, -m_angle*50*Time.deltaTime*m_zSpeed, Space.World);
								    	}
								    }
						    	}
							    break;
						}
						//如果模型缩放过大或过小，则重新缩放
						if(m_followScale < 0.01f)       
						{  
							m_followScale = 0.01f;  
						}else if(m_followScale > 10)       
						{        
							m_followScale = 10f;       
						}
						// Current touches become the baseline for the next frame.
						m_oPos1 = tempPos1;
						m_oPos2 = tempPos2;
					}
				}
			}
		}
		//按下ESC键，退出程序
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// 单指旋转模型
	/// </summary>
	private void RotateModel()
	{
		if (_aFingerRotate)
		{
			// Kept so the turn can be undone if it would show the underside.
			Vector3 angles = transform.eulerAngles;

			float touchX = Input.GetTouch(0).deltaPosition.x;
			float touchY = Input.GetTouch(0).deltaPosition.y;

			if (Camera.main == null)
			{
				return;
			}
			//根据手机解锁状态上下移动手指旋转物体时没有得到解锁（手机相对你的屏幕是倒立着的）
			if (!KeepCameraFocus.m_isFrontCamera)
			{
				// Only the sign of the finger delta counts. Each moving frame turns at a fixed 160
				// degrees per second vertically (112, reversed, with the front camera) and 112
				// horizontally, however fast the finger moves.
				if(touchY > 0)
				{
					transform.Rotate(Camera.main.transform.right, 1*Time.deltaTime*160, Space.World);
				}else if(touchY < 0)
				{
					transform.Rotate(Camera.main.transform.right, -1*Time.deltaTime*160, Space.World);
				}
			}
			else
			{
				if (touchY > 0)
				{
					transform.Rotate(Camera.main.transform.right, -0.7f*Time.deltaTime*160, Space.World);
				}
				else if (touchY < 0)
				{
					transform.Rotate(Camera.main.transform.right, 0.7f*Time.deltaTime*160, Space.World);
				}
			}

			if(touchX > 0)
			{
				transform.Rotate(Camera.main.transform.up, -0.7f*Time.deltaTime*160, Space.World);
			}
			else if(touchX < 0)
			{
				transform.Rotate(Camera.main.transform.up, 0.7f*Time.deltaTime*160, Space.World);
			}
			
			// Cross(right, forward) is the model's down direction, so a negative dot product means
			// the camera sits on the underside and the saved angles are put back.
			// m_canLookDownSide starts true, which leaves this check off.
			if (!m_canLookDownSide && Vector3.Dot(transform.position - Camera.main.transform.position, Vector3.Cross(transform.right, transform.forward)) < 0)
			{   
				//检测获取到的model是否全部显示，不行则让Model不动
				transform.eulerAngles = angles;
			}
		}
	}

	/// <summary>
	/// To determine whether to enlarge or narrow the object
	/// </summary>
	/// <param name="from"></param>
	/// <param name="to"></param>
	/// <returns></returns>
	private int IsEnLarge(Vector2 from, Vector2 to)
	{
		// Compares the pixel lengths of the two spreads. With _scaleLimit 8, a spread going from
		// 100 to 110 gives -10 < -8, so 2 (grow); going from 100 to 95 gives 5, so 0. With
		// _isScale off the result is always 0.
		float _fromFactor = Mathf.Sqrt(from.x*from.x + from.y*from.y);
		float _toFactor = Mathf.Sqrt(to.x*to.x + to.y*to.y);
		if(_isScale)
		{
			if(_fromFactor-_toFactor> _scaleLimit)
			{
				return 1;
			}else if (_fromFactor-_toFactor< -_scaleLimit)
			{
				return 2;
			}else
			{
				return 0;
			}
		}else
		{
			return 0;
		}
	}
	
	/// <summary>
	/// Determine the rotation angle of the two vectors
	/// </summary>
	/// <param name="from"></param>
	/// <param name="to"></param>
	private float GetVector2Angle(Vector2 from, Vector2 to)
	{
		// The 2D cross product over both lengths is the sine of the signed angle between the
		// spreads, so Asin returns radians in [-π/2, π/2], positive for a counterclockwise twist.
		float _numerator = from.x*to.y - to.x*from.y;
		float _fromFactor = Mathf.Sqrt(from.x*from.x + from.y*from.y);
		float _toFactor = Mathf.Sqrt(to.x*to.x + to.y*to.y);
		return Mathf.Asin(_numerator/(_fromFactor*_toFactor));
	}

	/// <summary>
	/// 双指同时向一个方向移动物体
	/// </summary>
	private void MoveModel()
	{
		if(_isMove)
		{
			Vector2 tempDeltaPos1 = Input.GetTouch(0).deltaPosition;
			Vector2 tempDeltaPos2 = Input.GetTouch(1).deltaPosition;
			//数量积大于0表明两个都沿X轴方向移动
			if(tempDeltaPos1.x*tempDeltaPos2.x > 0 || tempDeltaPos1.y*tempDeltaPos2.y > 0)
			{
				float x_deltaPos = (tempDeltaPos1.x + tempDeltaPos2.x)/2;
				float y_deltaPos = (tempDeltaPos1.y + tempDeltaPos2.y)/2;
				if(x_deltaPos>0)
				{
					// The square root damps fast swipes, z/20 moves distant models farther, and
					// 1024/Screen.width evens out screen width. Example: average dx 16, z 20,
					// _moveSensitive 7, a 0.02 s step, width 1024: 4*0.8*1*7*0.02*1 = 0.448 units
					// right.
					m_newPosToCamera.x +=  Mathf.Sqrt(x_deltaPos) * 0.8f * m_newPosToCamera.z / 20 * _moveSensitive * Time.deltaTime * 1024/Screen.width;
				}
				else if( x_deltaPos <0)
				{
					m_newPosToCamera.x -=  Mathf.Sqrt(-x_deltaPos) * 0.8f * m_newPosToCamera.z / 20 * _moveSensitive * Time.deltaTime * 1024/Screen.width;
				}
				if (!KeepCameraFocus.m_isFrontCamera)
				{
					if( y_deltaPos>0)
					{
						// Vertical uses 480/Screen.width, so it moves less than horizontal for the
						// same swipe.
						m_newPosToCamera.y += Mathf.Sqrt(y_deltaPos) * 0.8f * m_newPosToCamera.z / 20 * _moveSensitive * Time.deltaTime * 480/Screen.width;
					}
					else if( y_deltaPos <0)
					{
						m_newPosToCamera.y -= Mathf.Sqrt(-y_deltaPos) * 0.8f * m_newPosToCamera.z / 20 * _moveSensitive * Time.deltaTime * 480/Screen.width;
					}
				}
				else
				{
					// The front camera reverses the vertical drag.
					if (y_deltaPos > 0)
					{
						m_newPosToCamera.y += -Mathf.Sqrt(y_deltaPos) * 0.8f * m_newPosToCamera.z / 20 * _moveSensitive * Time.deltaTime * 480 / Screen.width;
					}
					else if (y_deltaPos < 0)
					{
						m_newPosToCamera.y -= -Mathf.Sqrt(-y_deltaPos) * 0.8f * m_newPosToCamera.z / 20 * _moveSensitive * Time.deltaTime * 480 / Screen.width;
					}
				}
			}
		}
	}
}
