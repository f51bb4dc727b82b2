/*
 * Runs one level from start to end: Start wires the stations, trains and UI, Update counts whole
 * seconds against the time limit, and station and crash events decide the outcome. Winning happens
 * when delivered passengers reach the goal; losing happens on the first train crash or when the
 * time runs out. Both outcomes pass through setGameEnded, which sets hasEnded and pauses every
 * station, train and car, so later ticks, deliveries and pause requests are ignored. An optional
 * delegation object can hold back the intro and the win and lose screens. Only a valid level id
 * outside editor mode is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//This script is attached to an empty "Level Controller" gameObject.
//It's job is to assemble everything that has to do with a level.

public sealed class LevelController : MonoBehaviour
{
    public LevelControllerDelegate delegation;

    [SerializeField] GameCanvas ui;

    /// <summary>
    /// Whole seconds elapsed; timer holds the fraction of a second not yet counted.
    /// </summary>
    int timePassed;
    float timer;
    bool isPaused;
    bool hasEnded;
    
    public bool levelEditorMode;

    [SerializeField] LevelId levelId;
    [SerializeField] int timeLimit = 30;
    [SerializeField] int passengerGoal = 50;

    [SerializeField] string levelName;

	public Train followTrain;
	public float followTime;

    [SerializeField] Station[] stations;
    [SerializeField] Train[] trains;
    [SerializeField] Car[] cars;

    int passengersTransported = 0;

    /// <summary>
    /// Written by winLevel; currentRating does not read it, so ratings always come from the
    /// remaining time.
    /// </summary>
    Rating? overrideRating;

    public void findUi()
    {
        ui = FindObjectOfType<GameCanvas>();
    }

    /// <summary>
    /// Fills the serialized arrays from the open scene: every Car found goes into cars and every
    /// other Train into trains, so no vehicle is in both arrays.
    /// </summary>
    public void findStationsCarsAndTrains()
    {
        //find all stations
        stations = FindObjectsOfType<Station>();

        //split trains into cars and other train vehicles
        Train[] trains = FindObjectsOfType<Train>();

        List<Train> trainList = new List<Train>();
        List<Car> carList = new List<Car>();

        for(var i = 0; i < trains.Length; i++)
        {
            if(trains[i] is Car)
            {
                carList.Add((Car)trains[i]);
            }
            else
            {
                trainList.Add(trains[i]);
            }
        }

        this.trains = trainList.ToArray();
        cars = carList.ToArray();
    }

    public void setLevelData(string levelName, int timeLimit, int passengerGoal)
    {
        this.levelName = levelName;
        this.timeLimit = timeLimit;
        this.passengerGoal = passengerGoal;
    }

    void Start()
    {
        //UI
        prepareUI();

        //Stations
        foreach(Station station in stations)
		{
            // Only entries of trains get a crash listener; cars are paused and resumed but their
            // crashes are not handled here.
            station.onPassengersTransported.AddListener(didTransportPassengers);
        }
        //Trains
		foreach(Train train in trains)
		{
            // The foreach variable is fresh on each pass, so each lambda reports its own train
            // together with the pivot from the event.
            train.onCrash.AddListener(pivot => didCrash(train, pivot));
        }

		if(followTrain != null)
		{
			Camera.main.GetComponent<CameraHandler>().startFollowing(followTrain.gameObject, followTime, true);
		}

        // retryLevel and returnToLevelSelectRoutine both call GetComponent<ChangeScene>(), so one
        // must exist before either button is used.
        if(GetComponent<ChangeScene>() == null)
        {
            gameObject.AddComponent<ChangeScene>();
        }
        if(GetComponent<TracksManager>() == null)
        {
            // Tracks are connected only when this call adds the TracksManager; one that is already
            // attached is left as it is.
            gameObject.AddComponent<TracksManager>().connectAllTracks((levelEditorMode) ? PlayMode.levelEditor : PlayMode.classic);
        }
        CombineStatic statics = gameObject.AddComponent<CombineStatic>();
        statics.combine(false);
    }

    /// <summary>
    /// Needs ui to be set, either serialized or through findUi, because every step here calls into
    /// it.
    /// </summary>
    void prepareUI()
    {
        ui.setTimeLimit(timeLimit);
        ui.setTimeLeft(timeLimit);

        ui.setPassengerTarget(passengerGoal);
        ui.setTotalCoins(Data.data().loadCoins());
        ui.setPassengers(0, false);
        ui.setCoinsGained(0, false);

        ui.didPause.AddListener(() => { setPaused(true); });
        ui.didContinue.AddListener(() => { setPaused(false); });

        //Music and Ambience are based on world, therefor we need to be certain that we are in a proper level, not a course
        if (!levelEditorMode && Data.data().worldController.levelIdIsValid(levelId))
        {
            // levelIdIsValid is checked first, so reading .Value of this nullable id is expected
            // to succeed.
            var possibleWorldId = Data.data().worldController.worldIdForLevel(levelId);

            WorldController.WorldData data = Data.data().worldController.worldDataForId(possibleWorldId.Value);
            
            ui.audioHandler.playMusic(data.music, true);
            ui.audioHandler.playAmbience(data.ambience);
            ui.setHatTheme(data.hats);
            ui.setLevelName(Data.data().worldController.levelForId(levelId).levelName);
        }

		if(levelEditorMode)
		{
			ui.setLevelName(levelName);
		}
        else
        {
            ui.didRetry.AddListener(retryLevel);
            ui.didReturn.AddListener(returnToLevelSelect);
        }

        // With no delegation the intro always shows; otherwise the delegation decides.
        if(delegation == null || delegation.shouldShowIntro())
        {
            ui.showIntro();
        }
    }

    void Update()
    {
        updateTime();

        // Debug builds only: holding w, i and n together wins with three stars, unless the level
        // has already ended.
        if(Debug.isDebugBuild)
        {
            if(!hasEnded && Input.GetKey("w") && Input.GetKey("i") && Input.GetKey("n"))
            {
                winLevel(Rating.threeStars);
            }     
        }
    }

    void updateTime()
    {
        if(!isPaused && !hasEnded)
        {
            timer += Time.deltaTime;

            // Adds at most one second per frame, and the remainder is kept. Example: 0.98 plus a
            // 0.05 frame gives 1.03, so timePassed goes up by one and timer becomes 0.03.
            if(timer > 1.0f) 
            {
                timer -= 1;
                timePassed += 1;
                
                ui.setTimeLeft(timeLimit - timePassed);

                // Game over starts once, at the exact moment of equality, because setGameEnded
                // then sets hasEnded and the timer stops.
                if(timePassed == timeLimit)
                {
                    StartCoroutine(gameOverRoutine(true));
                }
            }
        }
    }

    IEnumerator gameOverRoutine(bool timeUp)
    {
        setGameEnded();
        
        if(delegation != null)
        {
            // Waits until the delegation's lose sequence finishes, then shows the game-over
            // screen.
            yield return delegation.gameLoseRoutine();
        }
        
        ui.showGameOver(timeUp);
        ui.audioHandler.playGameOver();

        if(timeUp)
        {
            // Trains blow up only when time runs out; after a crash the crashed train is already
            // the focus.
            yield return explodeAllTrains();
        }
    }

    public void didCrash(Train train, Transform parent)
    {
        //Count the passengers that die
        int passengers = 0;

        // Fatalities are recorded before the hasEnded check, so crashes after the level ends,
        // including the time-up explosions, still count.
        foreach(Wagon wagon in train.wagons)
        {
            passengers += wagon.passengers;
        }

        if(passengers > 0)
        {
            Data.data().addFatalities(passengers);
        }

        if(hasEnded)
        {
            return;
        }

        StartCoroutine(gameOverRoutine(false));

        //CameraHandler
        CameraHandler cameraHandler = Camera.main.GetComponent<CameraHandler>();

        if(cameraHandler != null)
        {
            // float.MaxValue makes the camera stay on the crash point for the rest of the level.
            cameraHandler.startFollowing(parent.gameObject, float.MaxValue, false);
        }

        //Camera shake
        Shake shake = Camera.main.GetComponent<Shake>();

        if(shake != null)
        {
            shake.perform(0);
        }
    }

    public void didTransportPassengers(int count)
    {
        if(hasEnded)
        {
            return;
        }

        passengersTransported += count;
        ui.setPassengers(passengersTransported, true);
        // Coins gained shown on screen equal the passenger count, which matches what
        // saveCompletion adds to the saved coins.
        ui.setCoinsGained(passengersTransported, true);

        if(delegation != null)
        {
            delegation.passengersUpdated(passengersTransported);
        }

        if(passengersTransported >= passengerGoal)
        {
            // Deliveries after this are ignored by the hasEnded check above, so the win routine
            // starts only once.
            StartCoroutine(gameWinRoutine());
        }
    }

    IEnumerator gameWinRoutine()
    {
        setGameEnded();
        // Saving runs right after the end flag is set and before the delegation's routine, so the
        // timePassed used for the rating is final.
        saveCompletion();

        if(delegation != null)
        {
            yield return delegation.gameWinRoutine();
        }

        ui.showWin(currentRating());
        ui.audioHandler.playWin();
    }

    Rating currentRating()
    {
        // Example with a 30 second limit: after 5 seconds leftOver is 25, giving three stars;
        // after 15 it is 15, giving two; after 25 it is 5, giving one. Exactly 20 left gives two
        // stars and exactly 10 gives one.
        int leftOver = timeLimit - timePassed;

        if(leftOver > 20)
        {
            return Rating.threeStars;
        }
        else if(leftOver > 10)
        {
            return Rating.twoStars;
        }
        else if(leftOver > 0)
        {
            return Rating.oneStar;
        }

        return Rating.notCompleted;
    }

    void setGameEnded()
    {
        // Makes the call idempotent, so a win and a loss firing together do not repeat the pause.
        if(hasEnded)
        {
            return;
        }

        hasEnded = true;
        setGameRunning(false);
    }

    public void setPaused(bool paused)
    {
        // Once the level has ended, pause and continue do nothing, so the frozen state stays in
        // place.
        if(hasEnded)
        {
            return;
        }

        isPaused = paused;
        setGameRunning(!paused);
        ui.setPaused(paused);
    }

    void setGameRunning(bool running)
    {
        //pause or play stations
        foreach(Station station in stations)
        {
            station.paused = !running;
        }
        //pause or play trains
        foreach(Train train in trains)
        {
            train.paused = !running;
        }
        //pause or play cars
        foreach(Car car in cars)
        {
            car.paused = !running;
        }
    }

    public void retryLevel()
    {
        GetComponent<ChangeScene>().reloadCurrentScene();
    }

    public void returnToLevelSelect()
    {
        StartCoroutine(returnToLevelSelectRoutine());
    }

    IEnumerator returnToLevelSelectRoutine()
    {
        ui.fadeOut();

        //move the camera back
        DropIn3D cameraDrop = Camera.main.transform.parent?.gameObject.GetComponent<DropIn3D>();
        if(cameraDrop != null)
        {
            cameraDrop.perform(0, true);
            yield return new WaitForSeconds(cameraDrop.duration);
        }

        //Change level
        GetComponent<ChangeScene>().goToLevelSelect(false);
    }

    IEnumerator explodeAllTrains()
    {
        // The first train explodes after 0.4 s, then one more every 0.4 s; cars are not included.
        yield return new WaitForSeconds(0.4f);
        for(int i = 0; i < trains.Length; i++)
        {
            trains[i].crash();
            yield return new WaitForSeconds(0.4f);
        }
    }

    void saveCompletion()
    {
        if(levelEditorMode)
        {
            return;
        }

        Data data = Data.data();

        if(!data.worldController.levelIdIsValid(levelId))
        {
            return;
        }

        Rating rating = currentRating();

        //Complete Level
        Rating previousRating = data.getRating(levelId);

        // The stored rating and the "just completed" record change only when the new rating
        // compares higher than the saved one, but coins and completion are recorded on every win.
        if(previousRating < rating)
        {
            data.setRating(levelId, rating);

            data.justCompletedLevel = new SaveFile.JustCompletedLevel()
            {
                levelId = levelId,
                previousRating = previousRating
            };
        }

        data.changeCoins(passengersTransported);
        data.levelCompleted(levelId);
    }

    public void winLevel(Rating? rating)
    {
        overrideRating = rating;
        StartCoroutine(gameWinRoutine());
    }
}
