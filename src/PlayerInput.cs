/*
 * Maps each game action in Buttons to a list of named Unity input axes for keyboard/mouse and
 * gamepad, and tracks which device the player last used. GetValue is the core read. It builds the
 * binding table on first use, takes the strongest axis among a button's bindings, records that
 * axis's device, and stores the value in the button's ButtonData. That per-frame state is what
 * GetButton, GetButtonDown and GetButtonUp report. ProcessMovementInput and ProcessCameraInput
 * instead pick between keyboard or mouse vectors and stick vectors. All state is static and
 * shared; GetValue and UpdateInputDevice raise OnDeviceChange when they switch lastInputDevice,
 * while the two Process methods set it silently.
 */
using UnityEngine;
using System.Collections.Generic;


public class PlayerInput {

    //这个类代表了某一个按钮的绑定。
    //它知道按钮的键盘和手柄绑定，常见于Unity的Input类名称
    //并在内部，对这些输入进行动态检测和确认
    public class ButtonBinding {
        /// <summary>
        /// GetValue checks these entries in list order, so on equal magnitudes the earlier entry
        /// keeps the win and decides the device.
        /// </summary>
        public List<DeviceButton> deviceButtonNames = new List<DeviceButton>();

        /// <summary>
        /// With no entries, GetValue reads nothing for this button and always returns 0.
        /// </summary>
        public ButtonBinding() { }  //默认行为在关于此按钮的时候是什么都不做

        //一个新的按钮绑定使用输入按钮数组
        public ButtonBinding(DeviceButton[] buttonsToSet) {
            for (int i = 0; i < buttonsToSet.Length; i++) {
                //填充按钮绑定数据
                deviceButtonNames.Add(buttonsToSet[i]);
            }
        }
    }

    /// <summary>
    /// Each value's integer position indexes buttonBindings and playerButtonData, so both lists
    /// must be built in this enum's order; a new value without an assignment below keeps an empty
    /// binding.
    /// </summary>
    public enum Buttons {
        GAME_FLASHLIGHT,
        GAME_INTERACT,
        GAME_SPRINT,
        GAME_SNEAK,
        GAME_PAUSE,
        GAME_START,
        MENU_SELECT,
        MENU_BACK,
        MENU_UP_DOWN,
        MENU_LEFT_RIGHT,
        SPLASH_PLAY,
        SPLASH_QUIT,
        JOURNAL_QUIT
    }

    public enum Devices {
        KEYBOARD_MOUSE,
        GAMEPAD
    }

    //代理不是接口，但在C#中它们给事件处理程序赋值
    public delegate void DeviceChange(Devices device);
    /// <summary>
    /// Raised with the new device only when it differs from lastInputDevice, and only if something
    /// has subscribed.
    /// </summary>
    public static event DeviceChange OnDeviceChange; //事件处理程序。检查这个是否端口为空再使用它们  
    
    //这个数组保存按钮绑定数据库，作为成员
    //可以通过缓存的静态变量访问
    private static List<ButtonBinding> buttonBindings = new List<ButtonBinding>();
    /// <summary>
    /// Indexed by (int)Buttons; holds each button's latest value and pressed state across frames.
    /// </summary>
    public static List<ButtonData> playerButtonData = new List<ButtonData>();
    /// <summary>
    /// Keyboard and mouse until some input says otherwise; read and overwritten by every input
    /// method here.
    /// </summary>
    public static Devices lastInputDevice = Devices.KEYBOARD_MOUSE;

    //初始化按钮映射（被调用时隐性调用）
    static bool mappingInitialized = false;

    private static float lStickDiagonal = 1.41f; //cos 45°旋转的单位圆。
    private static float rStickDiagonal = 1.00f;

    private static float lStickMultiply = 1.1f; //手柄灵敏度
    private static float rStickMultiply = 2.0f;

    //初始化和定义按钮映射。
    public static void InitializeButtonMapping() {
        int buttonCount = System.Enum.GetNames(typeof(Buttons)).Length;
        playerButtonData.Capacity = buttonCount;
        // One slot per enum value: each list first gets an empty binding and a ButtonData tagged
        // with its button, so every assignment below replaces an existing entry rather than adding
        // one.
        for (int i = 0; i < buttonCount; i++) {
            buttonBindings.Add(new ButtonBinding());
            ButtonData buttonData = new ButtonData();
            buttonData.associatedButton = (Buttons)i;
            playerButtonData.Add(buttonData);
        }

        //这里将没有复杂名字的按键绑定初始化
        buttonBindings[(int)Buttons.GAME_FLASHLIGHT] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_LMB", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_R3", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.GAME_INTERACT] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_E", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_X", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.GAME_SPRINT] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Shift", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_R2", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.GAME_SNEAK] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Ctrl", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_L2", Devices.GAMEPAD)
        });


        buttonBindings[(int)Buttons.GAME_PAUSE] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Escape", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_Start", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.GAME_START] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Space", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_Start", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.MENU_SELECT] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_E", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_A", Devices.GAMEPAD)
        });

        // One button may take several keys from the same device; GetValue uses whichever reads
        // largest.
        buttonBindings[(int)Buttons.MENU_BACK] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Escape", Devices.KEYBOARD_MOUSE),
            new DeviceButton("k_Q", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_B", Devices.GAMEPAD)
        });

        // Axis bindings can read negative, from -1 to 1; ButtonData counts the button pressed when
        // the absolute value reaches 0.5.
        buttonBindings[(int)Buttons.MENU_UP_DOWN] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_WS", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_LStick_Y", Devices.GAMEPAD),
            new DeviceButton("x_Dpad_Y", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.MENU_LEFT_RIGHT] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_AD", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_LStick_X", Devices.GAMEPAD),
            new DeviceButton("x_Dpad_X", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.SPLASH_PLAY] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Enter", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_A", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.SPLASH_QUIT] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Escape", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_B", Devices.GAMEPAD)
        });

        buttonBindings[(int)Buttons.JOURNAL_QUIT] = new ButtonBinding(new DeviceButton[] 
        {
            new DeviceButton("k_Q", Devices.KEYBOARD_MOUSE),
            new DeviceButton("x_B", Devices.GAMEPAD)
        });

        //感觉已经映射完成
        mappingInitialized = true;
    }


    //设置最终的转换器选择哪种输入设备
    public static void UpdateInputDevice() {
        // Starting from the current device means a frame with no input leaves it unchanged.
        Devices mappedDevice = lastInputDevice;

        //基于输入按键来决定使用哪种输入方式：默认使用键盘
        if (Mathf.Abs(Input.GetAxis("k_Mouse_X")) > 0.1f ||
           Mathf.Abs(Input.GetAxis("k_Mouse_Y")) > 0.1f || Input.anyKeyDown) {
            mappedDevice = Devices.KEYBOARD_MOUSE;
        }

        // Tested after the keyboard check, so if both kinds of input happen in one frame the
        // gamepad wins; only joystick-one buttons 0 to 9 are watched.
        if (Mathf.Abs(Input.GetAxis("x_RStick_X")) > 0.1f ||
            Mathf.Abs(Input.GetAxis("x_RStick_Y")) > 0.1f ||
            Mathf.Abs(Input.GetAxis("x_LStick_X")) > 0.1f ||
            Mathf.Abs(Input.GetAxis("x_LStick_Y")) > 0.1f ||
            Mathf.Abs(Input.GetAxis("x_Dpad_X")) > 0.1f ||
            Mathf.Abs(Input.GetAxis("x_Dpad_Y")) > 0.1f ||
            Input.GetKeyDown(KeyCode.Joystick1Button0) ||
            Input.GetKeyDown(KeyCode.Joystick1Button1) ||
            Input.GetKeyDown(KeyCode.Joystick1Button2) ||
            Input.GetKeyDown(KeyCode.Joystick1Button3) ||
            Input.GetKeyDown(KeyCode.Joystick1Button4) ||
            Input.GetKeyDown(KeyCode.Joystick1Button5) ||
            Input.GetKeyDown(KeyCode.Joystick1Button6) ||
            Input.GetKeyDown(KeyCode.Joystick1Button7) ||
            Input.GetKeyDown(KeyCode.Joystick1Button8) ||
            Input.GetKeyDown(KeyCode.Joystick1Button9)) {
            mappedDevice = Devices.GAMEPAD;
        }

        if (mappedDevice != lastInputDevice && OnDeviceChange != null) {
            OnDeviceChange(mappedDevice);
        }
        lastInputDevice = mappedDevice;
    }

    //检测指定按键的数值
    public static float GetValue(Buttons button) {
        //保证映射完成
        if (!mappingInitialized) {
            InitializeButtonMapping();
        }

        //将枚举数类型转换为整型
        int sourceButton = (int)button;
        // Stays 0 when no binding reads anything, which also leaves mappedDevice at
        // lastInputDevice.
        float keyValue = 0.0f;

        Devices mappedDevice = lastInputDevice;

        //寻找按键绑定中入口的最大按键数值
        //用一个循环寻找最大的绑定按键数值，用于返回
        for (int i = 0; i < buttonBindings[sourceButton].deviceButtonNames.Count; i++) {
            string keyName = buttonBindings[sourceButton].deviceButtonNames[i].keyName;
            float inAxis = Input.GetAxisRaw(keyName);
            // Strictly greater, so ties keep the earlier binding. Example for MENU_BACK: k_Escape
            // 0, k_Q 0, x_B 1 gives keyValue 1 and device GAMEPAD.
            if (Mathf.Abs(inAxis) > Mathf.Abs(keyValue)) {
                keyValue = inAxis;
                mappedDevice = buttonBindings[sourceButton].deviceButtonNames[i].device;
            }
        }

        //如果这个绑定的最后入口设备和当前输入不一致，则在检查重设前调用代理
        if (lastInputDevice != mappedDevice && OnDeviceChange != null) {
            OnDeviceChange(mappedDevice);
        }
        lastInputDevice = mappedDevice;

        //置入绑定按钮数据
        playerButtonData[sourceButton].SetCurrentValue(keyValue);

        //返回该按键的当前最大数值
        return keyValue;
    }

    //是否被按下，不管上一次的状态
    public static bool GetButton(Buttons button) {
        //保证映射已经完成
        if (!mappingInitialized) {
            InitializeButtonMapping();
        }
        //更新按键数组的数值
        GetValue(button);
        // GetValue runs first so the stored value reflects this frame's input before the pressed
        // state is read.
        int sourceButton = (int)button;
        return playerButtonData[sourceButton].GetPressed();
    }

    //值被按下，检查上一次状态
    public static bool GetButtonDown(Buttons button) {
        if (!mappingInitialized) {
            InitializeButtonMapping();
        }
        GetValue(button);
        int sourceButton = (int)button;
        // True only in the frame where the absolute value first reaches 0.5, as decided by
        // ButtonData's once-per-frame update.
        return playerButtonData[sourceButton].GetPressedDown();
    }

    //如果按钮被松开，检查上一次的状态
    public static bool GetButtonUp(Buttons button) {
        if (!mappingInitialized) {
            InitializeButtonMapping();
        }
        GetValue(button);
        int sourceButton = (int)button;
        // True only in the frame where the absolute value first falls below 0.5 after being
        // pressed.
        return playerButtonData[sourceButton].GetPressedUp();
    }

    //进程移动轴输入
    public static Vector2 ProcessMovementInput() {
        Vector2 keyVector = new Vector2(0.0f, 0.0f);
        Vector2 ctrlVector = new Vector2(0.0f, 0.0f);

        //检索DirectIntent的键盘向量
        keyVector.x = Input.GetAxis("k_AD");
        keyVector.y = Input.GetAxis("k_WS");

        //检索DirectIntent的控制器向量
        ctrlVector.x = Input.GetAxis("x_LStick_X");
        ctrlVector.y = Input.GetAxis("x_LStick_Y");

        //除去输入的左摇杆斜向向量
        ctrlVector = FixDiagonal(ctrlVector);

        //返回两者较大值
        Vector2 moveInput;
        if (keyVector.sqrMagnitude >= ctrlVector.sqrMagnitude) {
            moveInput = keyVector;
        }
        else {
            moveInput = ctrlVector;
        }

        //并且自动设置输入方案
        if (moveInput.sqrMagnitude > 0.1) {
            if (ctrlVector.sqrMagnitude > keyVector.sqrMagnitude) {
                lastInputDevice = Devices.GAMEPAD;
            }
            else {
                lastInputDevice = Devices.KEYBOARD_MOUSE;
            }
        }

        return moveInput;
    }

    //进程镜头输入
    public static Vector2 ProcessCameraInput() {

        Vector2 mouseVector = new Vector2(0.0f, 0.0f);
        Vector2 ctrlVector = new Vector2(0.0f, 0.0f);

        //获得镜头向量
        mouseVector.x = Input.GetAxis("k_Mouse_X");
        mouseVector.y = Input.GetAxis("k_Mouse_Y");

        //获得控制器向量
        ctrlVector.x = Input.GetAxis("x_RStick_X");
        ctrlVector.y = Input.GetAxis("x_RStick_Y"); 

        //返回两者较大值
        Vector2 lookInput;

        //除去输入的右摇杆斜向向量
        ctrlVector = FixDiagonal(ctrlVector);

        // Same choice as movement: the mouse wins ties, so a still stick never overrides it.
        if (mouseVector.sqrMagnitude >= ctrlVector.sqrMagnitude) {
            lookInput = mouseVector;
        }
        else {
            lookInput = ctrlVector;
        }

        //并且自动设置输入方案
        if (lookInput.sqrMagnitude > 0.1) {
            if (ctrlVector.sqrMagnitude > mouseVector.sqrMagnitude) {
                lastInputDevice = Devices.GAMEPAD;
            }
            else {
                lastInputDevice = Devices.KEYBOARD_MOUSE;
            }
        }

        return lookInput;
    }


    //将输入除去斜向输入问题
    static Vector2 FixDiagonal(Vector2 vec) {

        //保持方向，把长度限制在1以内
        return vec.normalized * Mathf.Clamp01(vec.magnitude);
    }


    //除去输入的斜向表面问题
    static Vector2 FixStickVector(Vector2 vec, float diagonalMagnitude,
                                  bool curveValue, float multiplyResult) {

        //获得最大的投影
        float absX = Mathf.Abs(vec.x);
        float absY = Mathf.Abs(vec.y);
        // The ratio of the smaller to the larger absolute component says how near the stick is to
        // a diagonal: 0 on an axis, 1 at 45 degrees.
        float axisMax = (absX > absY) ? absX : absY;
        float axisMin = (absX < absY) ? absX : absY;

        // A zero vector skips the reshaping and stays zero through the later multiplications.
        if (axisMax > 0.0f) {
            float vecMagnitude = vec.magnitude;
            if (vecMagnitude > 1.0f) {
                vecMagnitude = 1.0f;
            }

            //如果投影将漫过这个方向，改变它
            //这将是当到达完整的斜向轴时
            if (diagonalMagnitude < vecMagnitude) {
                diagonalMagnitude = vecMagnitude;
            }

            //获得投影基于输入大小到最大投影值
            float newMagnitude = (diagonalMagnitude * (vecMagnitude / 1.0f));

            //对轴向比例运用新的投影
            //并运用处理过的重复向量。
            float percentageMax = axisMin / axisMax;
            // Blends the clamped length on an axis towards newMagnitude on a diagonal. Example:
            // vec (1,1) with diagonalMagnitude 1.41 clamps to length 1, newMagnitude 1.41, ratio
            // 1, giving about (0.997, 0.997); vec (1,0) keeps length 1.
            vec = vec.normalized * ((vecMagnitude * (1.0f -
                percentageMax)) + (newMagnitude * percentageMax));
        }

        //曲线化输出，如果输出中有弯曲，或者必须改变
        if (curveValue) {
            // With exponent 1 this multiplies the vector by its own length, so a length of 0.5
            // becomes 0.25.
            vec *= Mathf.Pow(vec.magnitude, 1.0f);
        }

        //最终值乘以一些输出，控制灵敏度之类
        vec *= multiplyResult;

        //返回结果
        return vec;
    }

    /// <summary>
    /// Returns true as soon as any listed key went down this frame; an empty array gives false.
    /// </summary>
    public static bool GetKeysDown(KeyCode[] keys) {

        foreach (KeyCode key in keys) {
            if (Input.GetKeyDown(key)) {
                return true;
            }
        }
        return false;
    }

    //工作在输入按钮时计算持续的时间和状态
    public class ButtonData {
        public Buttons associatedButton;
        public float currentValue;
        private bool pressed;
        /// <summary>
        /// Pressed state from the previous frame, copied at the first update of each frame.
        /// </summary>
        private bool pressedLastFrame;
        /// <summary>
        /// Frame of the last recompute, so state advances at most once per frame however many
        /// getters are called.
        /// </summary>
        private int frameOfLatestCheck;
        /// <summary>
        /// Frame at which a SetPress ends; 0 means no timed press is running.
        /// </summary>
        private int pressTimeOut;

        public float GetCurrentValue() {
            //获取这个按钮的最新按下状态
            UpdateState();
            return currentValue;
        }

        public void SetCurrentValue(float newValue) {
            //设置这个值代表了它的下一次预测
            currentValue = Mathf.Clamp(newValue, -1f, 1f);
            //更新状态代表它已经被设置
            UpdateState();
        }

        public bool GetPressed() {

            //更新按键状态
            UpdateState();

            //返回按下的状态
            return pressed;
        }

        /// <summary>
        /// 仅测试按钮按下一次，而不是保持
        /// </summary>
        /// <returns>
        /// 如果上一次输入没有按下但是现在被按下则为真，反之为假
        /// </returns>
        public bool GetPressedDown() {
            //更新数据状态
            UpdateState();

            //返回按键的当前状态和上一次的状态
            return pressed && !pressedLastFrame;
        }

        public bool GetPressedUp() {
            //更新状态
            UpdateState();

            //返回当前状态和上一次状态
            return (!pressed && pressedLastFrame);
        }

        //简单设置按键按下并抬起的状态
        public void SetPress(int forFrames) {
            currentValue = 1.0f;
            // Example: SetPress(3) on frame 100 sets pressTimeOut to 103, and the first update on
            // frame 103 drops the value to 0.
            pressTimeOut = Time.frameCount + forFrames;
            UpdateState();
        }

        public void SetRelease() {
            currentValue = 0.0f;
            pressTimeOut = 0;
            UpdateState();
        }

        public void Reset() {
            currentValue = 0.0f;
            pressed = false;
            pressedLastFrame = false;
            // Zero makes the next UpdateState recompute, unless the frame count is itself 0.
            frameOfLatestCheck = 0;
            pressTimeOut = 0;
        }

        private void UpdateState() {
            // Only the first call in a frame recomputes; a value set later in the same frame shows
            // in pressed from the next frame on.
            if (Time.frameCount != frameOfLatestCheck) {
                frameOfLatestCheck = Time.frameCount;
                pressedLastFrame = pressed;

                //检查如果被手动按下并且持续时间已过
                if (pressTimeOut > 1 && pressTimeOut <= frameOfLatestCheck) {
                    currentValue = 0.0f;
                    pressTimeOut = 0;
                }

                //利用绝对值定义按键是否被按下的阈值
                pressed = Mathf.Abs(currentValue) >= 0.5f;
            }
        }
    }

    //这个类保存了一个设备的特定按钮 
    //它保存了按钮的名称并记录了输入设备的感应装置。
    public class DeviceButton {
        /// <summary>
        /// Name of a Unity input axis passed straight to Input.GetAxisRaw, so it must exist in the
        /// project's input settings.
        /// </summary>
        public string keyName;
        public Devices device;

        public DeviceButton(string nameToSet, Devices deviceToSet) {
            keyName = nameToSet;
            device = deviceToSet;
        }
    }
}
