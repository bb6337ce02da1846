/*
 * Builds a process-wide asset index the first time any static member is touched. The static
 * constructor picks OS-specific roots, derives pixels per unit from the main camera and reads
 * asset_list.json into Animation records. Persistant entries get their sprite decoded up front,
 * and '%' entries have numbered PNG frames loaded. It then maps .webm files found in the
 * subfolders of dmd_path into videoClips. The lookup helpers read these shared dictionaries. An
 * exception in the constructor becomes a TypeInitializationException and leaves the class
 * unusable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using System.IO.Ports;
using TMPro;
using System.Timers;


public static class staticVars
{
    public static pinballController gamecontroller;

    /// <summary>
    /// Keyed by the JSON key, and a repeated key overwrites the earlier entry.
    /// </summary>
    public static IDictionary<string, Animation> Animations_ =  new Dictionary<string, Animation>();
    /// <summary>
    /// Maps a file name without its extension to the full path of the video.
    /// </summary>
    public static Dictionary<string, string> videoClips = new Dictionary<string, string>();

    public static string dmd_path;
    public static string config_path;

    public static object ani;
    public static string settings_file_location_windows = @"C:/GameEngine_DEVELOPEMENT/config/";
    public static string settings_file_location_linux = @"/game/code/config/";

    /// <summary>
    /// Holds the frame lists for '%' assets under the asset key, in file-number order.
    /// </summary>
    public static IDictionary<string, animation_frames> png_frames = new Dictionary<string, animation_frames>();
    public static string last_video;
 
    public static List<IDictionary<string, int>> keyQueue = new List<IDictionary<string, int>>();
    public static Vector3 mousePosition = new Vector3(0, 0, 0);


   

    /// <summary>
    /// Runs once, before the first use of any static member, so Camera.main and the JSON file must
    /// already exist by then.
    /// </summary>
    static staticVars()
    {
       
        // Every OS other than Linux, macOS included, gets the drive-letter paths.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            dmd_path = @"/game/code/assets/dmd/";
            config_path = @"/game/code/config/";
        }
        
        else
        {
            dmd_path = @"C:/GameEngine_DEVELOPEMENT/assets/dmd/";
            config_path = @"C:/GameEngine_DEVELOPEMENT/config/";
		}

        // Viewport (1,1) is the top-right corner. With the camera centred on y = 0, |y| is half
        // the visible height, so 1080 pixels over a y of 5.4 gives 1080 / 10.8 = 100 pixels per
        // unit.
        Vector2 topRightCorner = new Vector2(1, 1);
		Vector2 edgeVector = Camera.main.ViewportToWorldPoint(topRightCorner);
		var pixelPerUnit_ = (Camera.main.pixelHeight) / (Math.Abs(edgeVector.y) * 2);
        Debug.Log("___________________PIXELS PER UNIT STATICVARS: " + pixelPerUnit_);

        var builder = new StringBuilder(config_path);
        builder.Append("asset_list.json");
       
        // A missing asset_list.json throws here and aborts the whole constructor.
        var assetListJson = File.ReadAllText(builder.ToString());
        // Expects a JSON array whose objects carry key, file, persistant, x_loc, y_loc, repeatAnim
        // and anchor.
        IList<Animation> assetList = JsonConvert.DeserializeObject<IList<Animation>>(assetListJson);
        Animation thisAnimation;

        float xPivot = 0.5f;
        float yPivot = 0.5f;

        int persist_cnt = 0;
        int search_cnt = 0;

		foreach (var asset in assetList)
        {
             thisAnimation = new Animation();
             thisAnimation.key = asset.key;
             thisAnimation.persistant = asset.persistant;
            
             builder = new StringBuilder(dmd_path);
             builder.Append(asset.file);
             // The stored path is dmd_path plus the JSON file value.
             thisAnimation.filename = builder.ToString();

            thisAnimation.x_loc = asset.x_loc;
            thisAnimation.y_loc = asset.y_loc;
            thisAnimation.loop = asset.repeatAnim;
            thisAnimation.anchor = asset.anchor;

            // if we have numbered frames, load them into memory as a list
            if (asset.@file.Contains("%"))
            {
                // Keeps everything before the first '%' and appends a five-digit counter, so a
                // path ending in "walk_%" is tried as walk_00000.png, walk_00001.png and so on.
                // The scan stops at the first missing number, so frames must start at 00000 with
                // no gaps.
                animation_frames png_frames_ = new animation_frames();
                for (int img_count = 0; img_count < 100000; img_count++)
                {
                    String newFilename = thisAnimation.filename.Substring(0, thisAnimation.filename.IndexOf('%'));
                    builder = new StringBuilder(img_count.ToString().PadLeft(5, '0'));
                    builder.Append(".png");
                    var sb = new StringBuilder(newFilename);
                    sb.Append(builder.ToString());

                   
                    if (File.Exists(sb.ToString()))
                    {
                        // Frames use a fixed centre pivot rather than the anchor. A file that
                        // exists but fails to decode adds a null entry.
                        var frame_sprite = LoadNewSprite(sb.ToString(), pixelPerUnit_, 0.5f, 0.5f);
                        png_frames_.frames.Add(frame_sprite);
                    }
                    else
                    {
                        // The list is stored only when a missing file ends the scan.
                        png_frames[asset.key] = png_frames_;
                        break;
                    }

                  
                }


            }
            // Resets the pivot for each asset so the previous asset's anchor does not carry over.
            xPivot = 0.5f;
            yPivot = 0.5f;

            if (thisAnimation.anchor != null)
            {
                // each state will set just its own axis
                string _pivotAnchor = thisAnimation.anchor;
                 
                      // The checks run in order and later matches win: "upleft" gives pivot (0,1),
                      // while "left xcenter" ends with an x of 0.5.
                      if (_pivotAnchor.Contains("left"))
                      {
                          xPivot = 0f;
                      }
                      if (_pivotAnchor.Contains("right"))
                      {
                          xPivot = 1f;
                      }
                      if (_pivotAnchor.Contains("up"))
                      {
                          yPivot = 1f;
                      }
                      if (_pivotAnchor.Contains("down"))
                      {
                          yPivot = 0f;
                      } 
                      if (_pivotAnchor.Contains("xcenter"))
                      {
                          xPivot = 0.5f;
                      }
                      if (_pivotAnchor.Contains("ycenter"))
                      {
                          yPivot = 0.5f;
                      }
                        
            }

            thisAnimation.xPivot = xPivot;
            thisAnimation.yPivot = yPivot;

            // Persistant assets are decoded now with their anchor pivot. The others keep only the
            // path, and their sprite_ stays null.
            if (thisAnimation.persistant)
            {
                thisAnimation.sprite_ = LoadNewSprite(thisAnimation.filename, pixelPerUnit_, xPivot, yPivot);
                Animations_[asset.key] = thisAnimation;
                persist_cnt++;
            }
            else
            {
                Animations_[asset.key] = thisAnimation; 
                search_cnt++;
            }

        }
        UnityEngine.Debug.Log("____________Loaded " + persist_cnt + " PNG files into RAM");
        UnityEngine.Debug.Log("____________Indexed " + search_cnt + " PNG files for streaming");

		// ++++++++++++++++++++++++++ VIDEO SECTION ++++++++++++++++++++++++++++++++++++++++++++++

		var dirs = new List<String>(System.IO.Directory.GetDirectories(staticVars.dmd_path));
        int video_file_count = 0;
		// Scans only the immediate subfolders, not dmd_path itself or anything deeper.
		for (var x = 0; x < dirs.Count; x++)
        {
            List<String> files = new List<String>(System.IO.Directory.GetFiles(Path.GetFullPath(dirs[x])));
			for (var z = 0; z < files.Count; z++)
            {
                // The test is a case-sensitive substring match anywhere in the name, so
                // "intro.webm" is kept and "intro.webm.meta" is skipped.
                if ((Path.GetFileName(files[z]).Contains(".webm")) && (!Path.GetFileName(files[z]).Contains(".meta")) && (!Path.GetFileName(files[z]).Contains(".xml"))
                                                                   && (!Path.GetFileName(files[z]).Contains(".xmp")))
                {
					video_file_count++;
					// When two folders hold the same name, the one visited later replaces the
					// earlier path.
					videoClips[Path.GetFileNameWithoutExtension(files[z])] = files[z];
                }
            }

        }
        UnityEngine.Debug.Log("____________Video directories: " + dirs.Count + "    Video files: " + video_file_count);
        return;
        }

    /// <summary>
    /// Calling this also triggers the static constructor if it has not run yet.
    /// </summary>
    public static void setGameContoller(pinballController game)
    {
        staticVars.gamecontroller = game;
    }

    public static string getVideoURL(string key)
    {
            // An unknown key throws KeyNotFoundException from the dictionary.
            return videoClips[key];
    }

    public static object Animations(string key)
    {
       try
        {
            // The result is typed as object, so callers cast it to Animation. Any lookup failure,
            // including a null key, is rethrown with a message naming the key.
            return Animations_[key];
        }
        catch
        {
            throw new System.Exception(key + " is missing");
        }

    }

    public static string getGUID()
    {
        Guid guid = Guid.NewGuid();
        // The default format is 36 characters of hex digits and hyphens.
        return guid.ToString();
    }

    public class animation_frames
    {
        public List<Sprite> frames = new List<Sprite>();
    }

    /// <summary>
    /// This type serves both as the shape of each asset_list.json entry and as the runtime record
    /// stored in Animations_.
    /// </summary>
    public class Animation
    {
        public string key { get; set; }
        public string filename { get; set; }
        public string file { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int x_loc { get; set; }
        public int y_loc { get; set; }
        public float xPivot { get; set; }
        public float yPivot { get; set; }
        public string anchor { get; set; }
        public bool loop { get; set; }
        public int frames { get; set; }
        public bool repeatAnim { get; set; }
        public animation_frames png_frames { get; set; }
        public Sprite sprite_ { get; set; }

        public bool persistant { get; set; }
    }

    /// <summary>
    /// x and y form a normalised pivot where (0,0) is bottom-left. A 200-pixel-wide texture at 100
    /// pixels per unit becomes a sprite 2 units wide.
    /// </summary>
    public static UnityEngine.Sprite LoadNewSprite(string fn, float PixelsPerUnit = 1.0f, float x = 0.5f, float y = 0.5f)
    {
        // Load a PNG or JPG image from disk to a Texture2D, assign this texture to a new sprite and return its reference

        try
        {
           Texture2D SpriteTexture = LoadTexture(fn);
            // If LoadTexture returns null, this line throws, and the catch turns the failure into
            // a logged null result.
            SpriteTexture.name = System.IO.Path.GetFileNameWithoutExtension(fn);
            return Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(x, y), PixelsPerUnit);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("ERROR: ________________________________________________________________________ ERROR: Failed to load " + fn + " " + e.Message);
        }

        return null;
    }

    public static Texture2D LoadTexture(string FilePath)
    {

        // Load a PNG or JPG file from disk to a Texture2D
        // Returns null if load fails

        if (System.IO.File.Exists(FilePath))
        {
            Texture2D Tex2D;
            byte[] FileData;

            // ReadAllBytes can still throw, for example on a locked file, and this method does not
            // catch it.
            FileData = System.IO.File.ReadAllBytes(FilePath);
            Tex2D = new Texture2D(2, 2);           // Create new "empty" texture
            if (Tex2D.LoadImage(FileData))           // Load the imagedata into the texture (size is set automatically)
                return Tex2D;
        }
        return null;
    }
}
