/*
 * Runs a connect-the-stars minigame. Levels appear in a random order, each dot gets a spawned
 * star, and the player drags one Vectrosity line from star to star, closing it on the first star
 * to reveal the level's picture. Update passes the pointer to a touch state machine (Click, Drag,
 * Release) that appends points, snaps the line onto each star reached and advances _dot.
 * FinishLevel and the two level-change coroutines are guarded by flags so they never overlap.
 * ActiveScene, called from OnEnable, must run before Update reads _currentLevel and the stars.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Syvelix.ObviZo;
using Vectrosity;

public class ConnectDotsGameController : MonoBehaviour
{
    public ConnectDotsLevel[] _levels;
    public ConnectDotsStarController _starControllerPrefab;

    public Camera _camera;
    public BackButton _backButton;
    public Clickable _backwardButton;
    public Clickable _forwardButton;

    public UILabel _title;

    public AnimationCurve _levelAnimationCurve;

    public Material lineMaterial;
    public bool useEndCap;
    public Texture2D capTex;
	public Material capMaterial;

    /// <summary>
    /// Stars per level, indexed by the level's position in _levels rather than its sequence
    /// position. InitStars creates each inner array lazily, one star per dot in dot order, and the
    /// arrays are kept across activations.
    /// </summary>
    private ConnectDotsStarController[][] _instatiatedStarController;

    /// <summary>
    /// A random permutation of indices into _levels. _currentLevelIndex is a position in this list,
    /// so the shown level is _levels[_levelsSequence[_currentLevelIndex]].
    /// </summary>
    private List<int> _levelsSequence;
    private int _currentLevelIndex = 0;
    private ConnectDotsLevel _currentLevel;
    /// <summary>
    /// Index of the star the line currently leaves from; the target star is GetNextDot().
    /// </summary>
    private int _dot = 0;
    /// <summary>
    /// Set when a drag reaches the target star; Release then snaps the line end onto that star.
    /// </summary>
    private bool _finishLine = false;
    /// <summary>
    /// Set once _dot reaches the last dot, so the next target is dot 0 and reaching it finishes the
    /// level.
    /// </summary>
    private bool _lastDot = false;

    private VectorLine line;
    /// <summary>
    /// linePoints is the buffer drawn by line, and lineIndex is its last written slot.
    /// </summary>
    private Vector3[] linePoints;
    private int lineIndex = 0;
    /// <summary>
    /// Stays 0 until a star is reached. After a drag reaches one, it is the slot where Release will
    /// place that star; after Release it is one past that slot. Release trims every point from here
    /// onward.
    /// </summary>
    private int checkDotIndex = 0;

    public int maxPoints = 1000;
    public float lineWidth = 4.0f;
    public float minPixelMove = 5.0f;

    /// <summary>
    /// Squared minPixelMove, compared with sqrMagnitude in Drag to avoid a square root; the
    /// positions there come from ScreenToWorldPoint, so the threshold is in world units.
    /// </summary>
    private float sqrMinPixelMove;

    /// <summary>
    /// BackwardLevel and ForwardLevel need both flags true, so a level change never overlaps
    /// FinishLevel or another change.
    /// </summary>
    private bool _levelAnimationFinished = true;
    private bool _levelTransitionFinished = true;

    private bool canDraw = true;

    /// <summary>
    /// Latches the first Android back press so the scene load is requested once; ActiveScene clears
    /// it.
    /// </summary>
    private bool _androidBackPressed;

    private const string _connectDotIntroSound = "ConnectDotsIntro";

    public enum DragState
    {
        Dragging,
        None
    }

    private DragState _currentState = DragState.None;

    private void Awake()
    {

        SetupButtons();

        _title.text = "Ligue as Estrelas";

        // Vectrosity draws 3D lines through this camera, the same one Update and Click use for
        // ScreenToWorldPoint.
        VectorLine.SetCamera(_camera);
        VectorLine.vectorLayer3D = 9;
    }

    private void OnEnable() 
    {
        AudioManager.Instance.Play (_connectDotIntroSound, false);
        // Both arguments of Activated are ignored, and each call rebuilds the level order.
        // OnEnable runs before Start, and ActiveScene does not use line, which Start creates.
        Activated(false, string.Empty);
    }

    private void OnDisable()
    {
        AudioManager.Instance.Stop(_connectDotIntroSound);
    }

    private void Start()
    {
        // Allocated once; Drag and Release stop adding points once lineIndex reaches maxPoints -
        // 1.
        linePoints = new Vector3[maxPoints];
		line = new VectorLine("DrawnLine", linePoints, lineMaterial, lineWidth, LineType.Continuous, Joins.Weld);
		if (useEndCap) 
		{
			line.endCap = "cap";
		}
		
		sqrMinPixelMove = minPixelMove*minPixelMove;
    }

    public void Activated(bool reuse, string lastSceneName)
    {
        ActiveScene();
    }

    private void ActiveScene()
    {
        // Each activation draws a new order but keeps any stars already spawned.
        GenerateLevelsSequence ();

        foreach (int levelIndex in _levelsSequence) 
        {
            ConnectDotsLevel level = _levels[levelIndex];

            level.ConnectDotsImageController.gameObject.SetActive (false);

            // A level finished in an earlier activation becomes playable again, and its stars go
            // back to full alpha. Its star array must already exist, which holds because
            // FinishLevel only runs on a level whose stars were created.
            if (level.Completed) 
            {
                level.Completed = false;

                //Reset level alvas estrelas
                foreach(ConnectDotsStarController starController in _instatiatedStarController[levelIndex])
                {
                    starController.SetAlpha(1);
                }
            }

            // Only the first level in the new order stays active; the others are enabled when a
            // transition slides them in.
            if(levelIndex != _levelsSequence[0])
            {
                level.gameObject.SetActive(false);
            }
        }

        //Init first level
        _currentLevel = _levels[_levelsSequence[0]];
        _currentLevel.gameObject.SetActive (true);
        _currentLevel.ConnectDotsImageController.gameObject.SetActive (false);
        // x = 0 is the resting spot the transitions slide levels toward.
        _currentLevel.transform.position = new Vector3 (0f, 0f, 1f);

        // Spawns or resets this level's stars, and after 0.35 s lights the first one.
        InitStars (true);

        // These handlers are added on every activation; OnDestroy removes them.
        _backwardButton.AddMethodToCallOnClick(BackwardLevel);
        _forwardButton.AddMethodToCallOnClick(ForwardLevel);

        _androidBackPressed = false;
    }

    public void Desactived()
    {
        // Resets progress so the next ActiveScene starts at sequence position 0 with an empty
        // line. It uses line, so Start must have run first.
        _currentLevel.gameObject.SetActive (false);
        _currentLevel.ConnectDotsImageController.gameObject.SetActive (false);

        _currentLevelIndex = 0;
        _dot = 0;
        _finishLine = false;
        _lastDot = false;

        // Zeroing every point and redrawing the full range 0..maxPoints-1 erases the visible line.
        line.ZeroPoints();
        line.minDrawIndex = 0;
        line.maxDrawIndex = maxPoints - 1;
        line.Draw3D();
        canDraw = true;
        lineIndex = 0;
        checkDotIndex = 0;

        line.SetColor(new Color(1f, 1f, 1f, 1f));
    }

    public void Destroyed()
    {

    }

    private void Update()
    {
        // Input stops once the level is completed. FinishLevel sets Completed before its first
        // yield, so the touch that closed the loop never reaches Release.
        if (!_currentLevel.Completed)
        {
            Vector3 newPosition = this._camera.ScreenToWorldPoint(Input.mousePosition);
            // z is fixed at 1, the depth Click and Drag give to points placed on stars.
            newPosition.z  = 1;
            Vector3 currentDotPosition = _instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].transform.position;
            currentDotPosition.z  = 1;

            UpdateTouch (newPosition, currentDotPosition);
        }

        // Check for android back button pressed
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape) && !_androidBackPressed)
        {
            // Escape is how Unity reports the Android back key.
            _androidBackPressed = true;
            GoToPlaygroundHandler ();
            OnBackButtonClick ();
        }
    }

    private void OnDestroy()
    {
        _backwardButton.RemoveMethodToCallOnClick(BackwardLevel);
        _forwardButton.RemoveMethodToCallOnClick(ForwardLevel);
    }

    //Setup events e notificações
    private void SetupButtons()
    {
        // Connects the on-screen back button's click to GoToPlaygroundHandler, which plays the
        // back sound.
        _backButton.TouchNotification += GoToPlaygroundHandler;
    }

    private void GoToPlaygroundHandler()
    {
        if (AudioManager.Instance != null) 
        {
            AudioManager.Instance.Play ("Back", false);
        }
    }

    /// <summary>
    /// Mouse version of UpdateTouch. While idle, a Fire1 press calls Click. While dragging,
    /// releasing Fire1 calls Release and any other frame calls Drag.
    /// </summary>
    private void UpdateEditor (Vector3 linePosition, Vector3 currentDotPosition)
    {
        switch (this._currentState) 
        {
            case DragState.None:
                {
                    if (Input.GetButtonDown ("Fire1")) 
                    {
                        Click ();
                    }
                }
                break;
            case DragState.Dragging:
                {
                    if (Input.GetButtonUp ("Fire1")) 
                    {
                        Release (currentDotPosition);
                    } 
                    else 
                    {
                        Drag (linePosition, currentDotPosition);
                    }
                }
                break;
        }
    }

    private void UpdateTouch (Vector3 linePosition, Vector3 currentDotPosition)
    {
        // Only the first touch draws. Moved or Stationary frames draw only after Click has set
        // Dragging. Ended always calls Release, even for a touch that never started a drag, and
        // Canceled is not handled.
        if (Input.touchCount > 0) 
        {
            Touch touch = Input.GetTouch (0);

            if (touch.phase == TouchPhase.Began) 
            {
                Click ();
            }
            else if((touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) && this._currentState == DragState.Dragging) 
            {
                Drag (linePosition, currentDotPosition);
            }
            else if(touch.phase == TouchPhase.Ended) 
            {
                Release (currentDotPosition);
            }
        }
    }

    //Função para quando clicar em cima do primeiro ponto
    private void Click ()
    {
        //Checa se mouse pode iniciar o arraste, calculando a distância entre o local clicado e a estrela
        //Pega a estrela que iniciaria a linha e a próxima
        float firstStarMagnitud = GetMagnitudeByMousePosition (_instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].transform.position);
        // Either the current star or the target star can start a drag, measured in the XY plane
        // with a 0.1 world-unit radius.
        float nextStarMagnitud = GetMagnitudeByMousePosition (_instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot ()].transform.position);

        //Checa se a distância do local clicado e alguma das estrelas é menor que o aceitável para começar a desenhar
        if (firstStarMagnitud < 0.1f || nextStarMagnitud < 0.1f) 
        {
            //Checa se é a primeira estrela ou se a próxima está completa, assim resetando a linha para começar do inicio pelo ponteiro
            if(lineIndex == 0 || nextStarMagnitud < 0.1f)
            {
                // After Release erased everything (lineIndex 0), slot 0 is zeroed, so the start is
                // placed back on the current star. Touching the target star also rewrites this
                // slot with the current star's position. Otherwise the drag resumes from the
                // snapped point Release left at lineIndex.
                linePoints[lineIndex] = _instatiatedStarController[_levelsSequence[_currentLevelIndex]][_dot].transform.position;
                linePoints[lineIndex].z = 1;
            }

            _currentState = DragState.Dragging;
        }
    }

    //Função para quando estiver arrastando o mouse
    private void Drag (Vector3 linePosition, Vector3 currentDotPosition)
    {
        //Checa se ainda pode desenhar
        if(canDraw)
        {
            //Normaliza distância entre o ponteiro e a linha atual que otimizar os pontos
            if ((linePosition - linePoints[lineIndex]).sqrMagnitude > sqrMinPixelMove)
            {
                //Adiciona pontos na linha
                lineIndex++;
                // A point is added only when the pointer is farther than minPixelMove from the
                // last point, and narrowing minDrawIndex..maxDrawIndex redraws just the new
                // segment.
                linePoints[lineIndex] = linePosition;
                line.minDrawIndex = lineIndex - 1;
                line.maxDrawIndex = lineIndex;

                //Checa se passou o máximo de pontos apenas para garantir a segurança
                if (lineIndex >= maxPoints - 1)
                    canDraw = false;

                line.Draw3D();

                //Pega distância entre o ponteiro e a próxima estrela
                float nextStarMagnitud = GetMagnitudeByMousePosition (_instatiatedStarController[_levelsSequence[_currentLevelIndex]][GetNextDot ()].transform.position);

                //Checa se é o último ponto e se a distância aceitável para finalizar o nível corretamente
                //Atrela diretamente a última estrela à linha 
                if (_lastDot && nextStarMagnitud < 0.1f) 
                {
                    // Closes the loop: with _lastDot set the target is dot 0. Example with 5 dots:
                    // after star 4 is reached, the line needs one last point placed exactly on
                    // star 0, which ends the drag and starts FinishLevel.
                    _currentState = DragState.None;
                    lineIndex++;
                    linePoints [lineIndex] = _instatiatedStarController [_levelsSequence [_currentLevelIndex]] [GetNextDot ()].transform.position;
                    linePoints[lineIndex].z = 1;
                    line.minDrawIndex = lineIndex - 1;
                    line.maxDrawIndex = lineIndex;
                    line.Draw3D ();

                    StartCoroutine(FinishLevel());
                } 
                else if(nextStarMagnitud < 0.1f) //Se não checa se a ponteiro entrou na área da próxima estrela e permite que ela seja ativada no release
                {
                    // An intermediate star was reached. checkDotIndex marks the slot where Release
                    // will snap the line onto it, and CheckDot advances _dot at once, so later
                    // Drag frames already aim at the following star. Example: reaching it at
                    // lineIndex 7 gives checkDotIndex 8; dragging on to 10 and releasing trims
                    // slots 8..10 and puts the star at slot 8.
                    _finishLine = true;
                    checkDotIndex = lineIndex + 1;
                    CheckDot();
                }
            }
        }
    }

    //Função para quando soltar o mouse
    private void Release (Vector3 currentDotPosition)
    {
        // Keeps the line up to the last star reached and drops the freehand tail.
        _currentState = DragState.None;

        //Checa se a linha estava começando agora
        if (checkDotIndex == 0) 
        {
            // No star has been reached since the line started, so everything is erased and drawing
            // restarts at slot 0, which Click fills in again.
            line.ZeroPoints();
            line.minDrawIndex = 0;
            line.maxDrawIndex = this.maxPoints - 1;
            line.Draw3D();
            this.lineIndex = 0;
        } 
        else 
        {
            // Zeroing from checkDotIndex clears the tail, and redrawing checkDotIndex..lineIndex
            // erases it on screen.
            line.ZeroPoints(checkDotIndex);
            line.minDrawIndex = checkDotIndex;
            line.maxDrawIndex = lineIndex;
            line.Draw3D ();

            //Checa se o estado de finalizar a linha colocando a próxima estrela esta ativo
            if (_finishLine) {
                _finishLine = false;
                // currentDotPosition is star _dot, which CheckDot already moved to the reached
                // star, so the snap lands on it. The segment from the previous point is drawn, and
                // checkDotIndex then moves one past the snap.
                lineIndex = checkDotIndex;
                linePoints [lineIndex] = currentDotPosition;
                line.minDrawIndex = lineIndex - 1;
                line.maxDrawIndex = lineIndex;

                if (lineIndex >= maxPoints - 1)
                    canDraw = false;

                line.Draw3D ();

                checkDotIndex++;

            } 
            else 
            {
                // No new star was reached: lineIndex drops back to the last snapped point, slot
                // checkDotIndex - 1, so the next drag resumes from that star.
                lineIndex = checkDotIndex - 1;
            }
        }
    }

    private float GetMagnitudeByMousePosition (Vector3 vector)
    {
        // Only XY distance counts; z is dropped so the depth of the unprojected pointer point does
        // not count.
        Vector3 diff = _camera.ScreenToWorldPoint(Input.mousePosition) - vector;
        diff.z = 0; 
        return diff.magnitude;
    }
    
    //Função chamada pelo drag para checar se a estrela foi aceita
    private void CheckDot()
    {
        //Coloca a estrela na posição correta com animação
        _instatiatedStarController [_levelsSequence [_currentLevelIndex]] [_dot].SetCompleteWithoutPulse ();

        //Habilita o levamento da próxima estrela
        _instatiatedStarController [_levelsSequence [_currentLevelIndex]] [GetNextDot ()].SetCompleteWithPulse ();

        // The sound uses _dot before AddDot, meaning the star the finished segment left from. The
        // SetNext that follows AddDot targets the star after the one just reached.
        if (AudioManager.Instance != null) {
            AudioManager.Instance.Play (_currentLevel.Dots [_dot].SoundName, false);
        }

        //Adiciona estrela para poder disparar o check novamente para próxima estrela
        AddDot ();

        //Ativa levantamento da estrela
        _instatiatedStarController [this._levelsSequence[this._currentLevelIndex]] [this.GetNextDot ()].SetNext ();
    }

    //Incrementa o estrela, resetando caso seja a última
    private void AddDot()
    {
        // Example with 5 dots: _dot 3 becomes 4 and sets _lastDot, while _dot 4 wraps to 0.
        // _lastDot is cleared only by InitLevel or Desactived.
        if (this._dot == this._currentLevel.Dots.Length - 1) 
        {
            this._dot = 0;
        } 
        else 
        {
            this._dot++;
        }

        if (this._dot == this._currentLevel.Dots.Length - 1) {
            this._lastDot = true;
        }
    }

    //Pega o número da próxima estrela e checa se a atual é a última e se retorna a nova
    private int GetNextDot()
    {
        // Wraps to 0 after the last dot, which makes the first star the last target.
        if (this._dot == this._currentLevel.Dots.Length - 1) 
        {
            return 0;
        }
        return this._dot + 1;
    }

    //Efetua a animação do final da fase
    IEnumerator FinishLevel()
    {
        if (AudioManager.Instance != null) {
            AudioManager.Instance.Play (_currentLevel.Dots [_dot].SoundName, false);
        }

        // Set before the first yield, so Update stops passing input in this same frame.
        this._levelAnimationFinished = false;
        this._currentLevel.Completed = true;

        // Both end stars of the closing segment get the completed look without a pulse.
        _instatiatedStarController [_levelsSequence [_currentLevelIndex]] [_dot].SetCompleteWithoutPulse ();
        _instatiatedStarController [_levelsSequence [_currentLevelIndex]] [GetNextDot ()].SetCompleteWithoutPulse ();

        float currentTime = 0;
        float _hideStarsTime = 1.5f;

        //Anima as estrelas desaparecendo
        while(currentTime < _hideStarsTime)
        {
            // Fades every star of this level from alpha 1 to 0 over 1.5 s.
            foreach(ConnectDotsStarController starController in this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]])
            {
                starController.SetAlpha(1 - (currentTime / _hideStarsTime));
            }

            currentTime += Time.deltaTime;

            yield return null;
        }

        //Desativa estrelas
        foreach(ConnectDotsStarController starController in this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]])
        {
            // Alpha goes back to 1 before the stars are deactivated, so they are opaque when shown
            // again.
            starController.SetAlpha(1);
            starController.gameObject.SetActive(false);
        }

        if (AudioManager.Instance != null) {
            AudioManager.Instance.Play ("DrawingFinish", false);
        }

        //Ativa imagem final
        _currentLevel.ConnectDotsImageController.gameObject.SetActive(true);

        currentTime = 0;

        float _showLevelImageTime = 2;

        // The picture's animation is started but frozen at speed 0 while Image01 fades in over 2 s
        // and the line fades out; setting speed to 1 afterwards resumes it.
        this._currentLevel.ConnectDotsImageController.animation.Play ();

        foreach (AnimationState state in this._currentLevel.ConnectDotsImageController.animation)
        {
            state.speed = 0;
        }

        while(currentTime < _showLevelImageTime)
        {
            this._currentLevel.ConnectDotsImageController.Image01Sprite.color = new Color (1, 1, 1, 0 + currentTime / _showLevelImageTime);

            //Alpha linha
            this.line.SetColor(new Color(1f, 1f, 1f, 1 - (currentTime / _showLevelImageTime)));

            currentTime += Time.deltaTime;

            yield return null;
        }

        foreach (AnimationState state in this._currentLevel.ConnectDotsImageController.animation)
        {
            state.speed = 1;
        }

        // Runs the picture's simulated press and release, after which real presses are accepted.
        this._currentLevel.ConnectDotsImageController.Play ();

        //Termina animação
        this._levelAnimationFinished = true;
    }

    private void BackwardLevel()
    {
        // Ignored while FinishLevel or a transition is running.
        if (_levelAnimationFinished && _levelTransitionFinished)
        {
            StartCoroutine (ChangeLevelBackward ());
        }
    }

    private void ForwardLevel()
    {
        if (_levelAnimationFinished && _levelTransitionFinished) 
        {
            StartCoroutine (ChangeLevelForward ());
        }
    }

    public void OnBackButtonClick()
    {
        NewsstandController.returningFromGame = true;
        Application.LoadLevel("Main");
    }

    IEnumerator ChangeLevelBackward()
    {
        // Slides the previous level in from the left. The new level starts at x = -3 and moves
        // right to 0, while the outgoing level moves by the same step each frame.
        _levelTransitionFinished = false;

        // Only dot progress resets here; the line is cleared after the slide, so a partial line
        // moves out with the old level.
        InitLevel();

        //Anima movimento dos levels
        ConnectDotsLevel previousLevel = _currentLevel;
        this._currentLevel = GetBackwardLevel ();
        this._currentLevel.gameObject.SetActive (true);
        this._currentLevel.transform.position = new Vector3 (-3f, 0f, this._currentLevel.transform.position.z);
        // A completed level shows its picture with its animation playing and hides its stars.
        // Otherwise its stars are reset and the picture is hidden.
        if (_currentLevel.Completed) 
        {
            _currentLevel.ConnectDotsImageController.gameObject.SetActive (true);
            _currentLevel.ConnectDotsImageController.animation.Play ();

            foreach(ConnectDotsStarController starController in this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]])
            {
                starController.gameObject.SetActive(false);
            }
        } 
        else 
        {
            _currentLevel.ConnectDotsImageController.gameObject.SetActive (false);
            InitStars (false);
        }
        float firstXValue = this._currentLevel.transform.position.x;
        float finalXValue = 0f;

        while (_currentLevel.transform.position.x < 0f) 
        {
            // Progress runs from 0 at x = -3 to 1 at x = 0 and sets the step through the curve.
            // Example: on the first frame progress is 0, and curve(0) = 1 gives a step of 0.05,
            // moving x to -2.95. The curve must be above 0 at 0, or the step stays 0 and the loop
            // never ends.
            float speedCouter = (_currentLevel.transform.position.x - firstXValue) / (finalXValue - firstXValue);
            float speed = 0.05f * this._levelAnimationCurve.Evaluate(speedCouter);

            // Clamps the last step so the level lands exactly on x = 0 and the loop exits.
            if(this._currentLevel.transform.position.x + speed > 0f)
            {
                this._currentLevel.transform.position = new Vector3 (0f, 0f, this._currentLevel.transform.position.z);
            }
            else
            {
                this._currentLevel.transform.position = new Vector3 (this._currentLevel.transform.position.x + speed, 0f, this._currentLevel.transform.position.z);
            }
            // Points 0..lineIndex shift by the same step so the unfinished line slides with the
            // outgoing level.
            if (lineIndex > 0) 
            {
                int index = 0;
                while(index < lineIndex + 1)
                {
                    this.linePoints[index] = new Vector3(this.linePoints[index].x + speed, this.linePoints[index].y, this.linePoints[index].z);
                    index++;
                }
                
                line.minDrawIndex = 0;
                line.maxDrawIndex = lineIndex;
                line.Draw3D();
            }
            previousLevel.transform.position = new Vector3 (previousLevel.transform.position.x + speed, 0f, previousLevel.transform.position.z);

            yield return null;
        }
        // Clears the line, lifts the drawing limit and restores full line alpha, which FinishLevel
        // had faded out.
        line.ZeroPoints();
        line.minDrawIndex = 0;
        line.maxDrawIndex = this.maxPoints - 1;
        line.Draw3D();
        canDraw = true;
        lineIndex = 0;
        checkDotIndex = 0;
        
        line.SetColor(new Color(1f, 1f, 1f, 1f));
        
        // The outgoing level is parked at x = 3 and disabled, in both directions.
        previousLevel.transform.position = new Vector3(3f, 0f, previousLevel.transform.position.z);
        previousLevel.gameObject.SetActive(false);

        if(!_currentLevel.Completed)
        {
            // Lights the first star after 0.1 s; InitFirstStars skips this if the level changes
            // during the wait.
            StartCoroutine(InitFirstStars(0.1f));
        }

        _levelTransitionFinished = true;
    }

    /// <summary>
    /// Mirror of ChangeLevelBackward: the new level enters at x = 3 and moves left to 0, and the
    /// line points and the outgoing level move left by the same step.
    /// </summary>
    IEnumerator ChangeLevelForward()
    {
        _levelTransitionFinished = false;

        InitLevel();

        //Anima movimento dos levels
        ConnectDotsLevel previousLevel = _currentLevel;
        this._currentLevel = GetForwardLevel ();
        this._currentLevel.gameObject.SetActive (true);
        this._currentLevel.transform.position = new Vector3 (3f, 0f, _currentLevel.transform.position.z);
        if (_currentLevel.Completed) 
        {
            _currentLevel.ConnectDotsImageController.gameObject.SetActive (true);
            _currentLevel.ConnectDotsImageController.animation.Play ();
            
            foreach(ConnectDotsStarController starController in this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]])
            {
                starController.gameObject.SetActive(false);
            }
        } 
        else 
        {
            _currentLevel.ConnectDotsImageController.gameObject.SetActive (false);
            InitStars (false);
        }
        float firstXValue = this._currentLevel.transform.position.x;
        float finalXValue = 0f;

        while (_currentLevel.transform.position.x > 0f) 
        {
            // Progress runs from 0 at x = 3 to 1 at x = 0, mirroring the backward formula.
            float speedCouter = (firstXValue - _currentLevel.transform.position.x) / (firstXValue - finalXValue);
            float speed = 0.05f * this._levelAnimationCurve.Evaluate(speedCouter);
            
            if(this._currentLevel.transform.position.x - speed < 0f)
            {
                this._currentLevel.transform.position = new Vector3 (0f, 0f, this._currentLevel.transform.position.z);
            }
            else
            {
                this._currentLevel.transform.position = new Vector3 (this._currentLevel.transform.position.x - speed, 0f, this._currentLevel.transform.position.z);
            }
            if (lineIndex > 0) 
            {
                int index = 0;
                while(index < lineIndex + 1)
                {
                    this.linePoints[index] = new Vector3(this.linePoints[index].x - speed, this.linePoints[index].y, this.linePoints[index].z);
                    index++;
                }
                
                line.minDrawIndex = 0;
                line.maxDrawIndex = lineIndex;
                line.Draw3D();
            }
            previousLevel.transform.position = new Vector3 (previousLevel.transform.position.x - speed, 0f, previousLevel.transform.position.z);

            yield return null;
        }
        line.ZeroPoints();
        line.minDrawIndex = 0;
        line.maxDrawIndex = this.maxPoints - 1;
        line.Draw3D();
        canDraw = true;
        lineIndex = 0;
        checkDotIndex = 0;
        
        line.SetColor(new Color(1f, 1f, 1f, 1f));
        
        previousLevel.transform.position = new Vector3(3f, 0f, previousLevel.transform.position.z);
        previousLevel.gameObject.SetActive(false);

        if(!_currentLevel.Completed)
        {
            StartCoroutine(InitFirstStars(0.1f));
        }

        _levelTransitionFinished = true;
    }

    private ConnectDotsLevel GetBackwardLevel()
    {
        // Wraps using _levels.Length, which equals the sequence length because the sequence is a
        // permutation of all level indices.
        if (this._currentLevelIndex == 0) 
        {
            this._currentLevelIndex = this._levels.Length - 1;
        } 
        else 
        {
            this._currentLevelIndex -= 1;
        }
        return this._levels [this._levelsSequence [this._currentLevelIndex]];
    }
    
    private ConnectDotsLevel GetForwardLevel()
    {
        // Example with 3 levels: position 2 wraps to 0.
        if (this._currentLevelIndex == this._levels.Length - 1) 
        {
            this._currentLevelIndex = 0;
        } 
        else 
        {
            this._currentLevelIndex += 1;
        }
        return this._levels [this._levelsSequence [this._currentLevelIndex]];
    }

    /// <summary>
    /// Builds a permutation of 0.._levels.Length-1 by retrying each draw until it hits an index not
    /// yet used. The star array is created only on the first call, so stars spawned earlier survive
    /// later calls.
    /// </summary>
    private void GenerateLevelsSequence()
    {
        this._levelsSequence = new List<int> ();

        bool instatiatedStarControllerIsNull = false;

        if (this._instatiatedStarController == null) {
            this._instatiatedStarController = new ConnectDotsStarController[this._levels.Length][];
            instatiatedStarControllerIsNull = true;
        }

        for (int index = 0; index < _levels.Length; index++) 
        {
            System.Random random = new System.Random();

            int result = 0;

            do 
            {
                result = random.Next(0, _levels.Length);
            } while(this._levelsSequence.Contains(result));

            this._levelsSequence.Add(result);

            if(instatiatedStarControllerIsNull)
            {
                _instatiatedStarController[result] = null;
            }
        }
    }

    /// <summary>
    /// The first time a level is shown, one star is created per dot and attached to it through
    /// SetParentAndCopyTransform. Later calls only reset the existing stars with SetNormal.
    /// </summary>
    private void InitStars(bool initFirstStars)
    {
        if (this._instatiatedStarController [this._levelsSequence [this._currentLevelIndex]] == null) 
        {
            this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]] = new ConnectDotsStarController[this._currentLevel.Dots.Length];
            
            for (int index = 0; index < this._currentLevel.Dots.Length; index++) 
            {
                GameObject gameObject = Instantiate(this._starControllerPrefab.gameObject) as GameObject;
                gameObject.transform.SetParentAndCopyTransform(this._currentLevel.Dots[index].gameObject.transform);
                // Star index matches dot index, which CheckDot and FinishLevel rely on.
                this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]][index] = gameObject.GetComponent<ConnectDotsStarController>();
            }
        } 
        else 
        {
            foreach(ConnectDotsStarController starController in this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]])
            {
                starController.SetNormal();
            }
        }

        if(initFirstStars)
        {
            StartCoroutine(InitFirstStars(0.35f));
        }
    }

    IEnumerator InitFirstStars(float time)
    {
        // Stores the sequence position so that a level change during the delay cancels the
        // lighting.
        int currentLevelIndex = this._currentLevelIndex;

        float currentTime = 0;

        while(currentTime < time)
        {
            currentTime += Time.deltaTime;

            yield return null;
        }

        if(currentLevelIndex == this._currentLevelIndex)
        {
            if (AudioManager.Instance != null) {
                AudioManager.Instance.Play ("Star01", false);
            }
            // Needs at least two dots: dot 0 becomes the lit start and dot 1 the first target.
            this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]][0].SetCompleteWithPulse();
            this._instatiatedStarController[this._levelsSequence[this._currentLevelIndex]][1].SetNext();
        }
    }

    private void InitLevel()
    {
        // Resets dot progress only; each transition clears the line separately at its end.
        this._dot = 0;
        this._finishLine = false;
        this._lastDot = false;
    }
}
