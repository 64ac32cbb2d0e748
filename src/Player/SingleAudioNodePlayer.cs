/*
 * Plays a chapter against one chapter voice track and an optional sfx track, both seeked to
 * PlayTime. Each frame, OnUpdate draws the pending node once PlayTime passes its appearTime and
 * records it as reading progress once its first word time passes. It then advances through
 * SetNextNode. Once PlayTime exceeds Chapter.totalPlayTime it waits: choice nodes are voiced one
 * after another with half-second gaps and then ShowCloud fires, while end nodes call NextChapter.
 * The GoToNode overloads seek by fraction or by id: they draw skipped nodes, restart the stopwatch
 * under a new StartTime and resume. OnPauseEvent starts and stops the stopwatch and audio to match
 * the pause state.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Data;
using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Audio;
using UnityEngine.UI;
using System.Collections;

namespace Player{
    public class SingleAudioNodePlayer : BaseNodePlayer{
        /// <summary>
        /// True once PlayTime passes Chapter.totalPlayTime, and recomputed on each OnUpdate.
        /// </summary>
        bool waitForPlayer;

        /// <summary>
        /// Position in availablePath of the next choice to voice.
        /// </summary>
        int choiceIndex = 0;

        //Available path;
        List<Path> availablePath = new List<Path>();

        /// <summary>
        /// Held so that a new unpause Matrix routine stops the one still waiting.
        /// </summary>
        Coroutine matrixRoutine;


        public override void StartReading()
        {
            // StartTime is cleared before PlayTime is set, since the setter adds it.
            StartTime = 0;
            stopWatch.Reset();
            PlayTime = 0f;
            voice.PlayImmediately(Chapter.voice);
            sfx.Stop();
            if(Chapter.sfx != null)
                sfx.PlayImmediately(Chapter.sfx);
            stopWatch.Start();
            base.StartReading();
        }

        /// <summary>
        /// Clears the pause flag and raises pauseEvent with no rewind. While this object is
        /// enabled, its own OnPauseEvent then resumes audio and the stopwatch and re-syncs the
        /// tracks.
        /// </summary>
        void Resume(){
            if(Settings.isPaused){
                Settings.isPaused = false;
                EventManager.pauseEvent.Invoke(0, PauseCaller.PauseButton);
            }
        }

        /// <summary>
        /// time is a fraction of the chapter from 0 to 1, so 0.25 of 120 s sets StartTime, and with
        /// it PlayTime, to 30.
        /// </summary>
        public override void GoToNode(float time, GoToNodeCaller caller){
            StartTime = Chapter.totalPlayTime * time;
            stopWatch.Reset();
            stopWatch.Start();
            PlayTime = 0;

            choiceIndex = 0;

            // Walks ids from the first node's id up to that id plus the node count minus one. The
            // walk stops at the first choice or at a node that appears after PlayTime.
            // Mathf.Approximately lets a node that appears exactly at the target count as reached.
            int startID = Chapter.nodes[0].id;
            int endID = startID + Chapter.nodes.Length;

            this.NodeId = startID;
            for( int i = startID; i < endID; i++){
                if(PlayerManager.GetNode(i).nodeType != Data.NodeType.Choice && (PlayerManager.GetNode(i).appearTime < PlayTime || Mathf.Approximately(PlayerManager.GetNode(i).appearTime, PlayTime))){
                    // Undrawn nodes are drawn and advanced with SetNextNode. Nodes already drawn
                    // only become current.
                    if(!activeNodes.Contains(i)){
                        DrawNode(PlayerManager.GetNode(i));
                        SetNextNode();
                    }
                    else{
                        this.NodeId = i;
                    }
                    PlayerManager.instance.readingProgress.nodeId = i;
                    continue;
                }
                break;
            }

            NodePool._Instance.TargetElement = NodePool._Instance.GetElement(PlayerManager.GetNode(NodeId).index);
            NodePool._Instance.ScrolledTime = 0;

            Resume();
            OnGoToEvent(caller);
        }

        public override void GoToNode(int nodeId, GoToNodeCaller caller){
            NodePool._Instance.ScrolledTime = 0;
            
            //If the choice is not drawn, we need to draw it first.
            //Just stepped in our OG Copy, we need to traverse till ID
            int startID = Chapter.nodes[0].id;
            // When nodeId is not yet drawn, every node from the chapter's first id up to it is
            // drawn, and NodeId and SetNextNode are advanced each time.
            for(int i = startID; i < nodeId; i++){
                if(!activeNodes.Contains(nodeId)){
                    DrawNode(PlayerManager.GetNode(i));
                    this.NodeId = i;
                    SetNextNode();
                }
            }
        
            // A choice plays after the chapter's end. NodeId goes back to the chapter's last
            // non-choice node so SetNextNode rebuilds availablePath. StartTime then starts at
            // totalPlayTime + 0.5 and grows by each earlier choice's clip length + 0.5. With
            // totalPlayTime 100 and one 4 s choice ahead of the target, StartTime is 105.
            if(PlayerManager.GetNode(nodeId).nodeType == Data.NodeType.Choice){
                for(int i = Chapter.nodes.Length-1; i >= 0; i--){
                    if(Chapter.nodes[i].nodeType != Data.NodeType.Choice){
                        this.NodeId = Chapter.nodes[i].id;
                        break;
                    }
                }
                SetNextNode();
                StartTime = Chapter.totalPlayTime + 0.5f;
                //Traverse till we reaches ID
                for(int i = 0; i < availablePath.Count; i++){
                    if(availablePath[i].nodeID == nodeId){
                        choiceIndex = i;
                        break;
                    }else{
                        StartTime += PlayerManager.GetNode(availablePath[i].nodeID).voiceClip.length + 0.5f;
                    }
                }

                // Matches StartTime, so OnUpdate voices the target choice as soon as PlayTime
                // moves past it.
                choiceAppearTime = StartTime;
            }
            else{
                //If dont have words, use appear time.
                if(PlayerManager.GetNode(nodeId).words.Length > 0)
                    StartTime = PlayerManager.GetNode(nodeId).words[0].time;
                else
                    StartTime = PlayerManager.GetNode(nodeId).appearTime;
            }

            PlayerManager.instance.readingProgress.nodeId = nodeId;
            
            // The stopwatch restarts before PlayTime is set, so PlayTime now equals StartTime.
            stopWatch.Reset();
            stopWatch.Start();
            PlayTime = 0;
            this.NodeId = nodeId;
            NodePool._Instance.TargetElement = NodePool._Instance.GetElement(PlayerManager.GetNode(NodeId).index);
            NodePool._Instance.ScrolledTime = 0;
            Resume();
            OnGoToEvent(caller);
        }


        /// <summary>
        /// Voice and sfx are resumed first. Every channel then gets Matrix with howLong and a flag
        /// that is false while paused.
        /// </summary>
        protected override void OnMatrix(float howLong){
            voice.Resume();
            sfx.Resume();
            if(Settings.isPaused){
                voice.Matrix(howLong, false);
                sfx.Matrix(howLong, false);
                ambience.Matrix(howLong, false);
                music.Matrix(howLong, false);
            }else{
                voice.Matrix(howLong, true);
                sfx.Matrix(howLong, true);
                ambience.Matrix(howLong, true);
                music.Matrix(howLong, true);
            }
        }

        /// <summary>
        /// Each seek refreshes the timer and saves, then reacts by caller. ArrowButton does nothing
        /// more, and Settings runs the 0.7 s matrix. Slider, text and PlayerManager seeks re-seek
        /// the audio and fade the background tracks in when they ask. ChoiceElement moves the
        /// slider to its end.
        /// </summary>
        void OnGoToEvent(GoToNodeCaller caller){
            EventManager.TriggerEvent("UpdateTimer");
            PlayerManager.instance.SaveGame();
            switch(caller){
                case GoToNodeCaller.ArrowButton:
                    break;
                case GoToNodeCaller.Settings:
                    OnMatrix(0.7f);
                    break;
                case GoToNodeCaller.SliderRelease:
                case GoToNodeCaller.TextElement:
                case GoToNodeCaller.PlayerManager:
                    PlayAudio();
                    music.SyncTime();
                    ambience.SyncTime();
                    if(music.ShouldFade())
                        music.FadeIn(0.7f);
                    if(ambience.ShouldFade())
                        ambience.FadeIn(0.7f);
                    break;
                case GoToNodeCaller.ChoiceElement:
                    slider.value = 1;
                    break;
            }
        }


        public override void OnPauseEvent(float rewindTime, PauseCaller caller){
            if(rewindTime > 0){
                // The rewind is converted to a fraction clamped to 0..1: PlayTime 50, rewind 5 and
                // a 100 s chapter give 0.45. GoToNode calls Resume, so a paused reader is unpaused
                // before the checks below.
                float t = ((PlayTime - rewindTime) / Chapter.totalPlayTime);
                if(t < 0) t = 0;
                if(t > 1) t = 1;
                GoToNode( t, GoToNodeCaller.Settings);
                PlayAudio();
                ambience.SyncTime();
                music.SyncTime();
            }

            // Pausing through the settings button freezes the stopwatch and runs the matrix when
            // Settings.playMatrix is set. Unpausing restarts the stopwatch and runs Matrix, which
            // raises a PauseButton pause event after 0.7 s to resume audio.
            if(caller == PauseCaller.SettingsButton){
                if(Settings.isPaused){
                    stopWatch.Stop();
                    if(Settings.playMatrix){
                        OnMatrix(0.7f);
                    }
                }else{
                    stopWatch.Start();
                    if(matrixRoutine != null)
                        StopCoroutine(matrixRoutine);
                    matrixRoutine = StartCoroutine(Matrix());
                }
                return;
            }else{
                // Other callers pause voice, sfx and the stopwatch together. On resume they
                // restart all three, stop the background matrix and re-seek every channel to
                // PlayTime.
                if(Settings.isPaused){
                    voice.Pause();
                    sfx.Pause();
                    stopWatch.Stop();
                    return;
                }else{
                    voice.Resume();
                    sfx.Resume();
                    ambience.StopMatrix();
                    music.StopMatrix();
                    stopWatch.Start();
                    PlayAudio();
                    ambience.SyncTime();
                    music.SyncTime();
                }
            }
        }

        /// <summary>
        /// The wait matches the 0.7 s passed to OnMatrix.
        /// </summary>
        IEnumerator Matrix(){
            OnMatrix(0.7f);
            
            yield return new WaitForSeconds(0.7f);
            EventManager.pauseEvent.Invoke(0, PauseCaller.PauseButton);

        }


        protected override void OnUpdate()
        {
            if(Settings.isPaused || !isPlaying)
                return;

            // Past the chapter's end, the frame handles only choices and chapter ends.
            waitForPlayer = PlayTime > Chapter.totalPlayTime;

            //Wait for player to click
            
            if(waitForPlayer){
                // With one available path, NextChapter runs at once. With more, each choice is
                // voiced, drawn and made current in turn once PlayTime passes choiceAppearTime,
                // which then moves on by 0.5 s plus that clip's length. With totalPlayTime 100 the
                // first choice starts after 100.5, and a 3 s clip puts the next after 104. After
                // the last choice, ShowCloud fires.
                if(PlayerManager.GetNode(NodeId).nodeType == NodeType.Choice){
                    //If just have one path.
                    if(availablePath.Count == 1){
                        NextChapter();
                        
                    }else if(choiceIndex < availablePath.Count){
                        NodeId = availablePath[choiceIndex].nodeID;
                        //When this node ends:
                        if(choiceAppearTime < PlayTime){
                            //Incremental
                            voice.PlayImmediately(PlayerManager.GetNode(NodeId).voiceClip);
                            BaseNodePlayer.currentChoiceAppearTime = choiceAppearTime;
                            
                            //If not drawn.
                            if(!activeNodes.Contains(NodeId)){
                                DrawNode(PlayerManager.GetNode(NodeId));
                            }
                            PlayerManager.instance.readingProgress.nodeId = NodeId;
                            NodePool._Instance.TargetElement = NodePool._Instance.GetElement(PlayerManager.GetNode(NodeId).index);
                            choiceIndex++;
                            choiceAppearTime += 0.5f + PlayerManager.GetNode(NodeId).voiceClip.length;
                        }
                    }else{
                        if(choiceAppearTime < PlayTime){
                            EventManager.TriggerEvent("ShowCloud");
                        }
                    }
                }else if(PlayerManager.GetNode(NodeId).nodeType == NodeType.EndOfChapter ||
                PlayerManager.GetNode(NodeId).nodeType == NodeType.EndOfBook){
                    NextChapter();
                }
                // PlayTime keeps advancing while waiting, which drives the choice timing.
                PlayTime = stopWatch.ElapsedMilliseconds / 1000f;
                return;
            }

            

            //Normal:
            if(PlayTime > PlayerManager.GetNode(NodeId).appearTime){
                //Does not trigger if start = 0
                DrawNode(PlayerManager.GetNode(NodeId));
            }

            //If no words, set next index.
            if(PlayerManager.GetNode(NodeId).words.Length > 0){
                // Progress moves to this node once its first word is reached, and SetNextNode
                // makes the following node pending for the next frame.
                if(PlayTime > PlayerManager.GetNode(NodeId).words[0].time){
                    PlayerManager.instance.readingProgress.nodeId= NodeId;
                    SetNextNode();
                }
            }else if(PlayTime > PlayerManager.GetNode(NodeId).appearTime){
                    PlayerManager.instance.readingProgress.nodeId = NodeId;
                    SetNextNode();
            }


            // Updated after the checks, so the next frame tests against this value.
            PlayTime = stopWatch.ElapsedMilliseconds / 1000f;

            // The slider tracks the played fraction unless the user is dragging it. Mathf.Lerp
            // clamps, so past the end the slider stays at 1.
            if(!SliderController.changing)
                slider.value = Mathf.Lerp(0, 1, PlayTime / Chapter.totalPlayTime);
                
        }

        protected override void NextChapter(){
            // EndOfBook raises nothing. Otherwise onChapterFinished gets a random path when there
            // are several, or else the only one.
            if(PlayerManager.GetNode(NodeId).nodeType == NodeType.EndOfBook){
                
            }
            else if (PlayerManager.GetNode(NodeId).paths.Length > 1){
                PlayerManager.instance.onChapterFinished.Invoke(PlayerManager.GetRandomPath(PlayerManager.GetNode(this.NodeId).paths));
            }else{
                PlayerManager.instance.onChapterFinished.Invoke(PlayerManager.GetNode(this.NodeId).paths[0]);
            }
        }

        protected override void SetNextNode(){
            // Terminal and choice nodes keep NodeId, which leaves OnUpdate waiting on them.
            if(PlayerManager.GetNode(NodeId).nodeType == NodeType.EndOfChapter ||
            PlayerManager.GetNode(NodeId).nodeType == NodeType.Choice ||
            PlayerManager.GetNode(NodeId).nodeType == NodeType.EndOfBook){
                return;
            }

            Path[] paths = PlayerManager.GetNode(NodeId).paths;
            availablePath.Clear();
            bool foundSpecialPath = false;

            // Choices enter availablePath only when PlayerManager.CheckRequirement passes. Other
            // targets always enter.
            for(int i = 0; i < paths.Length; i++){
                int thisId = paths[i].nodeID;
                Node thisNode = PlayerManager.GetNode(thisId);
                if(thisNode.nodeType == NodeType.Choice){
                    foundSpecialPath = true;
                    if(PlayerManager.CheckRequirement(thisNode.requirement))
                        availablePath.Add(paths[i]);
                }else{
                    availablePath.Add(paths[i]);
                }
            }

            // If any path leads to a choice, only the choices whose item requirements are met
            // become available paths, and the first becomes current. With none met, the node
            // stays current.
            if(availablePath.Count == 0)
                return;
            if(foundSpecialPath){
                NodeId = availablePath[0].nodeID;
                choiceIndex = 0;
                //Play soon.
                choiceAppearTime = Chapter.totalPlayTime  + 0.5f;
                currentChoiceAppearTime = choiceAppearTime;
            }
            else if(availablePath.Count > 1)
                NodeId = PlayerManager.GetRandomPath(availablePath.ToArray()).nodeID;
            else
                NodeId = availablePath[0].nodeID;
        }

        //Find out if the clips being played is the same or not
        //We assume sfx is forever.
        //Voice might change.
        public override void PlayAudio(){
            // Outside choices, the chapter voice is restarted only when the playing clip is
            // missing or named differently, and then voice and sfx are seeked to PlayTime. On a
            // choice both stop, leaving OnUpdate to voice it.
            if(PlayerManager.GetNode(NodeId).nodeType != NodeType.Choice){
                if(voice.CurClip() == null){
                    voice.Stop();
                    voice.PlayAudio(Chapter.voice);
                }
                else if(voice.CurClip().name != Chapter.voice.name){
                    voice.Stop();
                    voice.PlayAudio(Chapter.voice);
                }
                
                //Voice must be played right away than sfx.
                if(Chapter.sfx != null){
                    if(sfx.CurClip() == null){
                        sfx.Stop();
                        sfx.PlayAudio(Chapter.sfx);
                    }
                    else if(sfx.CurClip().name != Chapter.sfx.name){
                        sfx.Stop();
                        sfx.PlayAudio(Chapter.sfx);
                    }
                    sfx.GoTo(PlayTime);
                }
                
                voice.GoTo(PlayTime);
            }else{
                voice.Stop();
                sfx.Stop();
            }
        }
    }
}
