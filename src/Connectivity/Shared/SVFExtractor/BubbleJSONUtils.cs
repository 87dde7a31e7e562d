using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

namespace Connectivity.Shared.SVFExtractor
{
    /// <summary>
    /// Merges the bubble.json manifests found under an SVF root into a single bubble.json at that
    /// root, with URNs rewritten to local relative paths.
    /// </summary>
    static class BubbleJSONUtils
    {
        private static readonly string BUBBLE_FILE_NAME = "bubble.json";
        private static readonly Encoding BUBBLE_ENCODING = Encoding.UTF8;
        public const string OUTPUT_DIR = "output";

        /// <summary>
        /// Fixes the URN for all the nodes in the 'nodes' array passed in:
        /// 1. Replace the output directory in the URN path with the current directory
        /// 2. Update GUIDs to directory numbers, if GUID path is present
        /// </summary>
        /// <param name="nodes">Nodes to fix paths of</param>
        private static void FixUrnPaths(JArray nodes, IReadOnlyDictionary<string, string> guidToNumberDirMap)
        {
            // Null or empty arrays end the recursion.
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            foreach (var node in nodes)
            {
                // Entries that are not JSON objects are left untouched.
                JObject jobjNode = node as JObject;
                if (jobjNode != null)
                {
                    JToken jToken, jChildrenToken;

                    // Change URN to point to the current directory
                    if (jobjNode.TryGetValue("urn", out jToken) 
                        && jToken != null 
                        && jToken.Type == JTokenType.String)
                    {
                        // Replace the output directory with the current directory
                        string newValue = jToken.ToString()?.ToLower()?.Replace("$file$/output/", "$file$/./");
                        // Replace GUIDs to directory numbers
                        if (guidToNumberDirMap != null)
                        {
                            foreach(var kvp in guidToNumberDirMap)
                            {
                                // The whole URN was lower-cased, so each key is lower-cased to
                                // match. Values are inserted as given. Slashes on both sides
                                // restrict matches to whole path segments. Example:
                                // "$file$/output/AB12/x.svf" becomes "$file$/./ab12/x.svf", and
                                // with the map {"AB12":"3"} it becomes "$file$/./3/x.svf".
                                newValue = newValue?.Replace("/" + kvp.Key.ToLower() + "/", "/" + kvp.Value + "/");
                            }
                        }
                        // The stored URN is lower case throughout, including file names.
                        jobjNode["urn"] = newValue;
                    }

                    // Change URN paths for children nodes
                    if (jobjNode.TryGetValue("children", out jChildrenToken) 
                        && jChildrenToken != null 
                        && jChildrenToken.Type == JTokenType.Array)
                    {
                        // Nested children are rewritten with the same map, down to any depth.
                        FixUrnPaths((JArray)jChildrenToken, guidToNumberDirMap);
                    }
                }
            }
        }

        /// <summary>
        /// 1) Add role = viewable to resource roots
        /// 2) Extract and return array of child items, else returns null
        /// </summary>
        /// <param name="root">Root in a bubble.json file</param>
        /// <returns></returns>
        private static JArray AddRoleAndFetchBubbleResourceArray(JObject root)
        {
            if (root == null)
            {
                return null;
            }

            try
            {
                JToken jType = null;
                // Only roots whose type is "design" (any case) contribute. Any other root yields
                // null and is left out of the merge.
                if (!root.TryGetValue("type", out jType)
                    || jType == null
                    || jType.Type != JTokenType.String
                    || !string.Equals(jType.ToString(), "design", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                // If "children" is not an array, the cast throws. The catch below turns that into
                // null, so that file contributes nothing.
                JArray childrenArray = (JArray)root["children"];
                if (childrenArray != null && childrenArray.Count > 0)
                {
                    // Only the root's first child gets the role and supplies resources. Any
                    // further children of the root are ignored.
                    JObject jChild = (JObject)childrenArray.First;
                    JToken jRole;
                    jChild.TryGetValue("role", out jRole);
                    if (jRole == null)
                    {
                        // An existing role is kept, whatever its value.
                        jChild["role"] = "viewable";
                    }
                    JToken jBubbleResources = null;
                    jChild.TryGetValue("children", out jBubbleResources);
                    if (jBubbleResources != null && jBubbleResources.Type == JTokenType.Array)
                    {
                        return (JArray)jBubbleResources;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Merge all bubble.json files in the root into one and fix the URN paths so they are existing local file paths
        /// </summary>
        /// <param name="rootSVFDir">Root path where all the bubble.json files reside. This directory is the one that contains output directory that holds all the resource directories</param>
        /// <returns></returns>
        public static bool MergeBubbleJSONAndFixUrnPaths(string rootSVFDir, IReadOnlyDictionary<string, string> guidToNumberDirMap, out Exception ex)
        {
            // Each root in a bubble.json file represents each input file that was converted, as a component/root
            // In the merge:
            // 1) We will add role=viewable to all roots (just like the server)
            // 2) All children inside each root, which are the actual 2D/3D resources, will be merged into a single list of children

            bool result = true;
            JObject mergedRoot = null;
            JArray mergedBubbleResourceArray = null;
            ex = null;
            List<string> bubbleJSONFilesToMerge = new List<string>();
            try
            {
                string mergedBubbleJSONPath = Path.Combine(rootSVFDir, BUBBLE_FILE_NAME);

                // Find all the bubble.json files
                foreach (var childBubbleJSONFile in System.IO.Directory.GetFiles(rootSVFDir, BUBBLE_FILE_NAME, SearchOption.AllDirectories))
                {
                    // The merge output sits at the root. A bubble.json already there is excluded
                    // from the inputs.
                    if (string.Equals(mergedBubbleJSONPath, childBubbleJSONFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Skip the bubble.json that will be the merge result, which is at the root level
                        continue;
                    }

                    if (!File.Exists(childBubbleJSONFile))
                    {
                        continue;
                    }

                    // Every file found is listed for deletion, including files that contribute no
                    // resources.
                    bubbleJSONFilesToMerge.Add(childBubbleJSONFile);
                    using (StreamReader bubbleInputFile = new StreamReader(childBubbleJSONFile, BUBBLE_ENCODING))
                    {
                        using (JsonTextReader reader = new JsonTextReader(bubbleInputFile))
                        {
                            JObject root = JObject.Load(reader);
                            JArray children = AddRoleAndFetchBubbleResourceArray(root);
                            if (children != null)
                            {
                                FixUrnPaths(children, guidToNumberDirMap);
                                // The first contributing file's root becomes the output. Later
                                // files append their resources into that root's array, in file
                                // enumeration order.
                                if (mergedRoot == null)
                                {
                                    // First bubble.json file, just copy the first one
                                    mergedBubbleResourceArray = children;
                                    mergedRoot = root;
                                }
                                else
                                {
                                    // Merge the rest
                                    foreach (var bubbleResource in children.Children())
                                    {
                                        mergedBubbleResourceArray.Add(bubbleResource);
                                    }
                                }
                            }
                        }
                    }
                }

                string mergedBubbleJson = Path.Combine(rootSVFDir, BUBBLE_FILE_NAME);
                // If no file contributed, nothing is written and the result stays true. The input
                // files are still deleted.
                if (mergedRoot != null)
                {
                    // false overwrites any existing file.
                    using (StreamWriter outputFile = new StreamWriter(mergedBubbleJson, false, BUBBLE_ENCODING))
                    {
                        using (JsonTextWriter jsonWriter = new JsonTextWriter(outputFile))
                        {
                            mergedRoot.WriteTo(jsonWriter);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure no input file is deleted, and the exception is handed back
                // through ex.
                result = false;
                ex = e;
            }

            if (result)
            {
                // On success, delete all the bubble.json files
                foreach (var f in bubbleJSONFilesToMerge)
                {
                    // Deletion runs outside the try, so a failed delete throws out of the method
                    // instead of returning false.
                    System.IO.File.Delete(f);
                }
            }

            return result;
        }
    }
}
