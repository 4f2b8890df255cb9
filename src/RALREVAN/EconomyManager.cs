/*
 * Turns the rows of a "Resource Collections" table into a record per context, then builds resource
 * collections from those records on request. Each record holds resource rows and weighted
 * additional options. A resource row names a fixed resource, picks one of several at random, or
 * gets its name from an overridable function; it has a count that is fixed or drawn from a range,
 * and an optional formula. An additional option either adds one unit of a resource or
 * pattern-matches other contexts and builds them recursively. Initialize must run first: it parses
 * the table and caches every context whose result cannot vary, and GetResourceCollection then
 * serves queries. A shared set of options that yielded nothing steers repeated picks and is
 * cleared after each top-level query.
 */
namespace RALREVAN
{
  using System;
  using System.Collections.Generic;
  using Mathos.Parser;
  using Util;

  public class EconomyManager : GameComponent
  {
    /// <summary>
    /// Holds the most recently constructed instance, which Get returns; it is null until one is
    /// constructed.
    /// </summary>
    static EconomyManager s_instance = null;
    public static EconomyManager Get
    {
      get { return s_instance; }
    }

    public EconomyManager()
    {
      s_instance = this;
    }

    ~EconomyManager()
    {
      // Compares references so that an older instance being finalized cannot clear a newer one.
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    /// <summary>
    /// Must run before any query: it parses the table, then runs each context once in bail mode,
    /// where the first random or function-driven element stops the build. Contexts that finish get
    /// their collection cached.
    /// </summary>
    public virtual void Initialize(Dictionary<String, List<Dictionary<String, String>>> dct_lst_EconomyData)
    {
      m_pMathParser = new MathParser(true, true, true);

      ParseEconomyData(dct_lst_EconomyData);

      // Hey... some contexts have constant results, calculate them here for quick lookup later.
      foreach (KeyValuePair<String, ResourceCollectionInfo> kvp in m_dct_strContext_to_ResourceCollectionInfo)
      {
        ResourceCollection pConstant;
        QueryResult result = GetResourceCollectionImpl(kvp.Key, null, true, out pConstant);
        // Both Valid and FullyIneligible results are cached, so a constant context whose only
        // option yielded nothing keeps whatever its own resource rows produced.
        if (result != QueryResult.NotConstant)
        {
          kvp.Value.ConstantResourceCollection = pConstant;
        }
      }

      // Bail-mode builds can mark options in the shared ineligible set; clearing it makes the
      // first real query start with every option eligible.
      m_set_pTemporarilyIneligibleCollections.Clear();
    }

    public virtual void InitializeGlobalParameters()
    {

    }

    const char chResourceFunctionVariableSeparator = ',';
    static readonly char[] sc_ary_cResourceFunctionVariableSeparators = { chResourceFunctionVariableSeparator };
    /// <summary>
    /// The same character also separates a Function cell's formula from its random-variable
    /// definitions.
    /// </summary>
    const char chInterVariableTranslationSeparator = '|';
    static readonly char[] sc_ary_cInterVariableTranslationSeparators = { chInterVariableTranslationSeparator };
    const char chVariableToVariableTranslationSeparator = ':';
    static readonly char[] sc_ary_cVariableToVariableTranslationSeparators = { chVariableToVariableTranslationSeparator };
    const char chValueFunctionVariableSeparator = '|';
    static readonly char[] sc_ary_cValueFunctionVariableSeparators = { chValueFunctionVariableSeparator };

    /// <summary>
    /// Returns null for an unknown context. A cached constant collection is returned as the shared
    /// instance unless a mutable copy or a cost is requested, so callers that pass neither must not
    /// modify it. A cost is a negated copy, which leaves the cache intact.
    /// </summary>
    public ResourceCollection GetResourceCollection(String strContext, Dictionary<String, Object> ContextualParameters = null, bool bIsCost = false, bool bEnsureMutable = false)
    {
      ResourceCollectionInfo pCollectionInfo = m_dct_strContext_to_ResourceCollectionInfo.TryGetValueOrReturnDefault(strContext);
      if (pCollectionInfo == null)
      {
        return null;
      }

      if (pCollectionInfo.ConstantResourceCollection != null)
      {
        if (bEnsureMutable || bIsCost)
        {
          ResourceCollection pCloned = new ResourceCollection(pCollectionInfo.ConstantResourceCollection);
          if (bIsCost)
          {
            pCloned.Negate();
          }

          return pCloned;
        }
        else
        {
          return pCollectionInfo.ConstantResourceCollection;
        }
      }

      ResourceCollection pResult;
      // The query result is not inspected, so a FullyIneligible build still returns whatever it
      // collected before running out of options.
      QueryResult result = GetResourceCollectionImpl(strContext, ContextualParameters, false, out pResult);
      // Options marked while building this query must not affect the next one.
      m_set_pTemporarilyIneligibleCollections.Clear();

      if (bIsCost)
      {
        pResult.Negate();
      }

      return pResult;
    }

    public void Debug_SetParameter(String strParameter, Object value)
    {
      m_dct_strDebugParameter_to_oValue[strParameter] = value;
    }

    public void Debug_ClearParameter(String strParameter)
    {
      m_dct_strDebugParameter_to_oValue.Remove(strParameter);
    }

    /// <summary>
    /// Global values are used in two ways: as strings for pattern matching, and as formula
    /// variables when they are ints. Contextual parameters with the same name override them in both
    /// uses.
    /// </summary>
    protected void SetGlobalParameter(String strGlobalParameter, Object value)
    {
      m_dct_strGlobalParameter_to_oValue[strGlobalParameter] = value;
    }

    /// <summary>
    /// Supplies the resource name for rows whose Resource cell is a function call; this base
    /// version returns null. Derived classes can override it.
    /// </summary>
    protected virtual String GetResourceFromFunction(String strFunctionName, Object[] ary_oFunctionParameters, Dictionary<String, Object> ContextualParameters)
    {
      return null;
    }

    /// <summary>
    /// Parameter types must be registered before Initialize, because the Resource cells are parsed
    /// then. A later registration under the same name replaces the earlier one.
    /// </summary>
    protected void AddResourceFunctionTemplates(Dictionary<String, Type[]> dct)
    {
      foreach (KeyValuePair<String, Type[]> kvp in dct)
      {
        m_dct_strResourceFunctionName_to_tParameterTypes[kvp.Key] = kvp.Value;
      }
    }

    /// <summary>
    /// Serves as the filter for the weighted pick, rejecting options that yielded nothing earlier
    /// in the current query.
    /// </summary>
    protected virtual bool IsCollectionEligible(RALREVAN.Util.Math.WeightedObject wo)
    {
      return m_set_pTemporarilyIneligibleCollections.Contains(wo as AdditionalCollectionInfo) == false;
    }

    protected virtual bool IsResource(String str)
    {
      return ResourceSpecManager.Get.GetResourceSpec(str) != null;
    }

    private Dictionary<String, ResourceCollectionInfo> m_dct_strContext_to_ResourceCollectionInfo = new Dictionary<String, ResourceCollectionInfo>();
    private Dictionary<String, Object> m_dct_strGlobalParameter_to_oValue = new Dictionary<String, Object>();
    private Dictionary<String, Object> m_dct_strDebugParameter_to_oValue = new Dictionary<String, Object>();
    /// <summary>
    /// Shared by every level of a recursive build, so an option marked in a nested context stays
    /// skipped for the rest of that top-level query.
    /// </summary>
    private HashSet<AdditionalCollectionInfo> m_set_pTemporarilyIneligibleCollections = new HashSet<AdditionalCollectionInfo>();
    private int m_iMaxResourceIndex;
    private int m_iMaxAdditionalCollectionIndex;
    private Dictionary<String, Type[]> m_dct_strResourceFunctionName_to_tParameterTypes = new Dictionary<String, Type[]>();
    private MathParser m_pMathParser;

    /// <summary>
    /// Needs a "Resource Collections" list with at least one row. A row with an empty Context
    /// continues the last named context, and a repeated context name throws from Dictionary.Add.
    /// The highest column index is counted from the first row; for example, "Min Final (0)" and
    /// "Min Final (1)" give 1, and none gives -1.
    /// </summary>
    private void ParseEconomyData(Dictionary<String, List<Dictionary<String, String>>> dct_lst_EconomyData)
    {
      List<Dictionary<String, String>> lst_ResourceCollections = dct_lst_EconomyData["Resource Collections"];

      Dictionary<String, String> pFirstRow = lst_ResourceCollections[0];
      m_iMaxResourceIndex = -1;
      while (pFirstRow.ContainsKey("Min Final (" + (m_iMaxResourceIndex + 1) + ")"))
      {
        m_iMaxResourceIndex++;
      }

      m_iMaxAdditionalCollectionIndex = -1;
      while (pFirstRow.ContainsKey("Additional Collections (" + (m_iMaxAdditionalCollectionIndex + 1) + ")"))
      {
        m_iMaxAdditionalCollectionIndex++;
      }

      String strCurrentContext = null;
      ResourceCollectionInfo pCurrentCollectionInfo = null;
      foreach (Dictionary<String, String> dataRow in lst_ResourceCollections)
      {
        String strContext = dataRow.GetString_Optional("Context");
        if (string.IsNullOrEmpty(strContext) == false)
        {
          strCurrentContext = strContext;
          pCurrentCollectionInfo = new ResourceCollectionInfo();
          m_dct_strContext_to_ResourceCollectionInfo.Add(strContext, pCurrentCollectionInfo);
        }
        else
        {
          strContext = strCurrentContext;
        }

        // One row can add both a resource entry and an additional option to the same context.
        ResourceInfo pResourceInfo = ParseResourceRow(dataRow, pCurrentCollectionInfo, strCurrentContext);
        if (pResourceInfo != null)
        {
          pCurrentCollectionInfo.Resources.Add(pResourceInfo);
        }

        AdditionalCollectionInfo pAdditionalInfo = ParseAdditionalCollectionRow(dataRow, pCurrentCollectionInfo, strCurrentContext);
        if (pAdditionalInfo != null)
        {
          if (pCurrentCollectionInfo.AdditionalCollections == null)
          {
            pCurrentCollectionInfo.AdditionalCollections = new List<AdditionalCollectionInfo>();
          }
          pCurrentCollectionInfo.AdditionalCollections.Add(pAdditionalInfo);
        }
      }

      // This runs as a second pass because a pattern matcher can only be told about contexts once
      // every context is known. Each matcher receives every context name, its own included.
      foreach (KeyValuePair<String, ResourceCollectionInfo> kvp in m_dct_strContext_to_ResourceCollectionInfo)
      {
        if (kvp.Value.AdditionalCollections != null)
        {
          foreach (AdditionalCollectionInfo pAdditionalCollectionInfo in kvp.Value.AdditionalCollections)
          {
            if (pAdditionalCollectionInfo.PatternMatchers != null)
            {
              foreach (ThresholdPatternMatcher pPatternMatcher in pAdditionalCollectionInfo.PatternMatchers)
              {
                foreach (KeyValuePair<String, ResourceCollectionInfo> kvpPotentialContext in m_dct_strContext_to_ResourceCollectionInfo)
                {
                  try
                  {
                    pPatternMatcher.AddPotentialMatchingContext(kvpPotentialContext.Key);
                  }
                  catch (Exception)
                  {
                    throw;
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// ResourceOptions is null for function-driven rows. Equal MinValue and MaxValue mean a fixed
    /// count.
    /// </summary>
    private class ResourceInfo
    {
      public String[] ResourceOptions;
      public String ResourceFunctionName;
      public Object[] ResourceFunctionParameters;
      public int MinValue;
      public int MaxValue;
      public String ValueFunction;
    };

    /// <summary>
    /// Holds either a FixedCollection or a set of PatternMatchers, never both. TranslationMaps runs
    /// parallel to PatternMatchers: entry i renames parameters for matcher i, and a null entry
    /// passes them through unchanged.
    /// </summary>
    protected class AdditionalCollectionInfo : RALREVAN.Util.Math.WeightedObject
    {
      public ResourceCollection FixedCollection;
      public ThresholdPatternMatcher[] PatternMatchers;
      public Dictionary<String,String>[] TranslationMaps;
    };

    private class ResourceCollectionInfo
    {
      public List<ResourceInfo> Resources = new List<ResourceInfo>();
      public List<AdditionalCollectionInfo> AdditionalCollections;
      /// <summary>
      /// Random variables are collected from every row of the context and drawn once per build, so
      /// all formulas in one build see the same values.
      /// </summary>
      public Dictionary<String, Range<float>> RandomVariables;
      public ResourceCollection ConstantResourceCollection;
    };
    private enum QueryResult
    {
      NotConstant,
      FullyIneligible,
      Valid,
    };

    /// <summary>
    /// The build runs in three phases. Resource rows set counts, one weighted additional option
    /// adds its resources, and then formulas rewrite counts. The context must exist, since a
    /// missing one is not checked. In bail mode the first element that could vary returns
    /// NotConstant.
    /// </summary>
    private QueryResult GetResourceCollectionImpl(String strContext, Dictionary<String, Object> ContextualParameters, bool bBailIfNotConstant, out ResourceCollection pCollection)
    {
      ResourceCollectionInfo pCollectionInfo = m_dct_strContext_to_ResourceCollectionInfo.TryGetValueOrReturnDefault(strContext);
      pCollection = new ResourceCollection();
      Dictionary<ResourceInfo, String> dct_pResourceInfo_to_strFunctionResource = new Dictionary<ResourceInfo, String>();

      foreach (ResourceInfo pResourceInfo in pCollectionInfo.Resources)
      {
        String strResource;

        if (pResourceInfo.ResourceFunctionName != null)
        {
          if (bBailIfNotConstant)
          {
            return QueryResult.NotConstant;
          }

          strResource = GetResourceFromFunction(pResourceInfo.ResourceFunctionName, pResourceInfo.ResourceFunctionParameters, ContextualParameters);
          // Kept so the formula phase can find the name, because a function-driven row has no
          // ResourceOptions.
          dct_pResourceInfo_to_strFunctionResource[pResourceInfo] = strResource;
        }
        else
        {
          if (pResourceInfo.ResourceOptions.Length > 1)
          {
            if (bBailIfNotConstant)
            {
              return QueryResult.NotConstant;
            }

            strResource = pResourceInfo.ResourceOptions.GetRandomMember();
          }
          else
          {
            strResource = pResourceInfo.ResourceOptions[0]; 
          }
        }

        if ( pResourceInfo.MinValue == pResourceInfo.MaxValue)
        {
          pCollection.SetResourceCount(strResource, pResourceInfo.MinValue);
        }
        else
        {
          if (bBailIfNotConstant)
          {
            return QueryResult.NotConstant;
          }

          pCollection.SetResourceCount(strResource, RALREVAN.Util.Math.GetRandomValueInRange(pResourceInfo.MinValue, pResourceInfo.MaxValue));
        }
      }

      if (pCollectionInfo.AdditionalCollections != null)
      {
        if (bBailIfNotConstant)
        {
          // With two or more options the weighted pick is random, so the result cannot be
          // constant.
          if (pCollectionInfo.AdditionalCollections.Count >= 2)
          {
            return QueryResult.NotConstant;
          }

          if (IsCollectionEligible(pCollectionInfo.AdditionalCollections[0]) == false)
          {
            return QueryResult.FullyIneligible;
          }
        }

        Dictionary<String, String> pTranslatedContextualParameters = new Dictionary<string, string>();
        foreach (KeyValuePair<String, Object> kvp in m_dct_strGlobalParameter_to_oValue)
        {
          pTranslatedContextualParameters[kvp.Key] = kvp.Value.ToString();
        }
        if (ContextualParameters != null)
        {
          foreach (KeyValuePair<String, Object> kvp in ContextualParameters)
          {
            pTranslatedContextualParameters[kvp.Key] = kvp.Value.ToString();
          }
        }

        // The loop repeats the weighted pick until an option yields something; options that
        // yield nothing are marked and skipped by the next pick, and -1 means none is left.
        do
        {
          // In bail mode at most one option exists, so index 0 is used without a weighted pick.
          // Otherwise -1 means every option is marked ineligible.
          int iIndex = bBailIfNotConstant ? 0 : RALREVAN.Util.Math.GetRandomIndexForWeightedObjects(pCollectionInfo.AdditionalCollections, IsCollectionEligible);
          if (iIndex == -1)
          {
            return QueryResult.FullyIneligible;
          }

          bool bAtLeastOneRecieved = false;
          AdditionalCollectionInfo pAdditionalCollectionInfo = pCollectionInfo.AdditionalCollections[iIndex];
          if (pAdditionalCollectionInfo.PatternMatchers != null)
          {
            int maxPattern = pAdditionalCollectionInfo.PatternMatchers.Length;
            for (int currentPattern = 0; currentPattern < maxPattern; currentPattern++)
            {
              ThresholdPatternMatcher pPatternMatcher = pAdditionalCollectionInfo.PatternMatchers[currentPattern];
              
              if (bBailIfNotConstant && (pPatternMatcher.IsConstant() == false))
              {
                return QueryResult.NotConstant;
              }

              ResourceCollection pVariableCollection = null;

              bool bIsUnmatchableByDesign;
              // When no context matches and the miss is not flagged as intended, a non-constant
              // pattern falls back to its fallback context. A constant pattern contributes nothing
              // in that case.
              String strMatchingContext = pPatternMatcher.GetMatchingContext(pTranslatedContextualParameters, out bIsUnmatchableByDesign);
              if (strMatchingContext != null)
              {
                Dictionary<string, object> translatedContextualParams =
                  GetTranslatedContextualParameters(ContextualParameters, pAdditionalCollectionInfo, currentPattern);
                
                // This recursion applies the same rules to the matched context with the renamed
                // parameters. Outside bail mode it returns only Valid or FullyIneligible.
                QueryResult result = GetResourceCollectionImpl(strMatchingContext, translatedContextualParams, bBailIfNotConstant, out pVariableCollection);
                if (result == QueryResult.NotConstant)
                {
                  if (bBailIfNotConstant)
                  {
                    return QueryResult.NotConstant;
                  }
                }
                if (result == QueryResult.FullyIneligible)
                {
                  // The option is marked even though its remaining patterns still run; if another
                  // pattern yields something, the loop ends anyway.
                  m_set_pTemporarilyIneligibleCollections.Add(pAdditionalCollectionInfo);
                }
                else
                {
                  pCollection.AddResourceCollection(pVariableCollection);
                  bAtLeastOneRecieved = true;
                }
              }
              else if (bIsUnmatchableByDesign == false)
              {
                if (pPatternMatcher.IsConstant() == false)
                {
                  String strFallbackContext = pPatternMatcher.GetFallbackContextForNonConstantPattern();

                  Dictionary<string, object> translatedContextualParams =
                    GetTranslatedContextualParameters(ContextualParameters, pAdditionalCollectionInfo, currentPattern);

                  QueryResult result = GetResourceCollectionImpl(strFallbackContext, translatedContextualParams, bBailIfNotConstant, out pVariableCollection);
                  if (result == QueryResult.NotConstant)
                  {
                    if (bBailIfNotConstant)
                    {
                      return QueryResult.NotConstant;
                    }
                  }
                  if (result == QueryResult.FullyIneligible)
                  {
                    m_set_pTemporarilyIneligibleCollections.Add(pAdditionalCollectionInfo);
                  }
                  else
                  {
                    pCollection.AddResourceCollection(pVariableCollection);
                    bAtLeastOneRecieved = true;
                  }
                }
              }
            }

            // An option that yielded nothing is marked so the next pick skips it. In bail mode the
            // pick would always return index 0 again and loop forever, so the build stops instead.
            if (bAtLeastOneRecieved == false)
            {
              m_set_pTemporarilyIneligibleCollections.Add(pAdditionalCollectionInfo);
              if (bBailIfNotConstant)
              {
                return QueryResult.FullyIneligible;
              }
              continue;
            }
          }
          else
          {
            // A fixed option always counts as a success and never triggers a repick.
            pCollection.AddResourceCollection(pAdditionalCollectionInfo.FixedCollection);
          }

          break;          

        } while (true);
      }

      Dictionary<String, float> dct_strVariable_to_pValue = null;
      if (pCollectionInfo.RandomVariables != null)
      {
        dct_strVariable_to_pValue = new Dictionary<String, float>();
        foreach (KeyValuePair<String, Range<float>> kvp in pCollectionInfo.RandomVariables)
        {
          dct_strVariable_to_pValue.Add(kvp.Key, RALREVAN.Util.Math.GetRandomValueInRange(kvp.Value.Min, kvp.Value.Max));
        }
      }

      // This runs after the additional option so that Value includes counts it added to the same
      // resource.
      foreach (ResourceInfo pResourceInfo in pCollectionInfo.Resources)
      {
        if (pResourceInfo.ValueFunction != null)
        {
          if (bBailIfNotConstant)
          {
            return QueryResult.NotConstant;
          }

          // The parser is shared, so variables from an earlier row are cleared. Later sources
          // overwrite earlier ones in this order: int globals, int contextual parameters, then the
          // random variables.
          m_pMathParser.LocalVariables.Clear();

          foreach (KeyValuePair<String, Object> kvp in m_dct_strGlobalParameter_to_oValue)
          {
            if (kvp.Value is int)
            {
              m_pMathParser.LocalVariables[kvp.Key] = (int)kvp.Value;
            }
          }

          if (ContextualParameters != null)
          {
            foreach (KeyValuePair<String, Object> kvp in ContextualParameters)
            {
              if (kvp.Value is int)
              {
                m_pMathParser.LocalVariables[kvp.Key] = (int)kvp.Value;
              }
            }
          }

          if (dct_strVariable_to_pValue != null)
          {
            foreach (KeyValuePair<String, float> kvp in dct_strVariable_to_pValue)
            {
              m_pMathParser.LocalVariables[kvp.Key] = (decimal)kvp.Value;
            }
          }

          String[] ary_strResourceOptions = pResourceInfo.ResourceOptions ?? new String[] { dct_pResourceInfo_to_strFunctionResource[pResourceInfo] };
          foreach (String strResourceOption in ary_strResourceOptions)
          {
            long iResourceCount = pCollection.GetResourceCount(strResourceOption);
            // For a multi-option row, only options that received a count are rewritten. For
            // example, with options Wood and Stone, Stone drawn at 3 and the formula "Value*2",
            // Wood stays 0 and Stone becomes 6.
            if ((ary_strResourceOptions.Length == 1) || (iResourceCount != 0))
            {
              m_pMathParser.LocalVariables["Value"] = iResourceCount;
            
              // The decimal result is converted to float and rounded to the nearest int.
              iResourceCount = UnityEngine.Mathf.RoundToInt((float)m_pMathParser.Parse(pResourceInfo.ValueFunction));

              pCollection.SetResourceCount(strResourceOption, iResourceCount);
            }
          }
        }
      }

      return QueryResult.Valid;
    }

    /// <summary>
    /// Returns null when there are no parameters. Without a translation map the caller's dictionary
    /// itself is returned, not a copy. With a map, a copy keeps the original keys and also stores
    /// each present source value under its target name. For example, {Level:5} with Level:ItemLevel
    /// gives {Level:5, ItemLevel:5}.
    /// </summary>
    private Dictionary<string, object> GetTranslatedContextualParameters(Dictionary<String, Object> ContextualParameters, AdditionalCollectionInfo pAdditionalCollectionInfo, int iPatternMatcherIndex)
    {
      if (ContextualParameters == null)
      {
        return null;
      }

      Dictionary<String, Object> ret;
      if (pAdditionalCollectionInfo.TranslationMaps[iPatternMatcherIndex] != null)
      {
        ret = (ContextualParameters == null)
          ? new Dictionary<string, object>()
          : new Dictionary<string, object>(ContextualParameters);
        foreach (KeyValuePair<String, String> kvpTranslation in pAdditionalCollectionInfo.TranslationMaps[iPatternMatcherIndex])
        {
          Object param = ret.TryGetValueOrReturnDefault(kvpTranslation.Key);
          if (param != null)
          {
            ret[kvpTranslation.Value] = param;
          }
        }
      }
      else
      {
        ret = ContextualParameters;
      }
      return ret;
    }

    const char chResourceFunctionParamStart = '(';
    const char chResourceFunctionParamEnd = ')';

    /// <summary>
    /// Splits a call such as Pick("Gem", 3) into its name and its parameters. The name is the text
    /// before the first '(' and the parameters lie between that and the first ')', split on commas.
    /// If the name is not registered, the name is still returned but the parameters stay null. With
    /// types {String, int}, the example gives "Gem" (its first and last characters stripped) and 3.
    /// Failed float or int parses store 0, and any other type leaves the entry null.
    /// </summary>
    private void GetResourceFunctionAndParameters(String strResourceFunction, out String strFunctionName, out Object[] ary_oFunctionParameters, String strContext)
    {
      strFunctionName = null;
      ary_oFunctionParameters = null;
      int iParamsStart = (strResourceFunction != null) ? strResourceFunction.IndexOf(chResourceFunctionParamStart) : -1;

      if (iParamsStart >= 0)
      {
        strFunctionName = strResourceFunction.Substring(0, iParamsStart);
        Type[] tAryParamTypes = m_dct_strResourceFunctionName_to_tParameterTypes.TryGetValueOrReturnDefault(strFunctionName);
        if (tAryParamTypes != null)
        {
          int iParamsEnd = strResourceFunction.IndexOf(chResourceFunctionParamEnd);
          String strParameters = strResourceFunction.Substring(iParamsStart + 1, iParamsEnd - iParamsStart - 1);

          String[] arySplitParameters = strParameters.Split(sc_ary_cResourceFunctionVariableSeparators, StringSplitOptions.RemoveEmptyEntries);          
          int iMaxParams = arySplitParameters.Length;
          ary_oFunctionParameters = new Object[iMaxParams];

          for (int iParam = 0; iParam < iMaxParams; iParam++)
          {
            String strParam = arySplitParameters[iParam].Trim();
            Type tParamType = tAryParamTypes[iParam];
            if (tParamType == typeof(String))
            {
              ary_oFunctionParameters[iParam] = strParam.Substring(1, strParam.Length - 2);
            }
            else if (tParamType == typeof(float))
            {
              float fParam;
              bool bParseSuccess = float.TryParse(strParam, out fParam);
              ary_oFunctionParameters[iParam] = fParam;
            }
            else if (tParamType == typeof(int))
            {
              int iParsedParam;
              bool bParseSuccess = int.TryParse(strParam, out iParsedParam);
              ary_oFunctionParameters[iParam] = iParsedParam;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns null unless the cell has a first entry and the Weight parses to more than 0; a
    /// failed parse leaves the weight at 0. A single entry that names a resource becomes a fixed
    /// one-unit option. Otherwise every entry becomes a pattern matcher, with any "(from:to|...)"
    /// suffix split off first.
    /// </summary>
    private AdditionalCollectionInfo ParseAdditionalCollectionRow(Dictionary<String, String> dataRow, ResourceCollectionInfo pCollectionInfo, String strContext)
    {
      String strAdditionalCollection = "Additional Collection";
      String strWeight = "Weight";
      AdditionalCollectionInfo additionalCollectionInfo = null;

      String[] ary_strCollections = dataRow.GetStringArray_Optional(strAdditionalCollection);
      if (ary_strCollections != null && ary_strCollections.Length > 0 && ary_strCollections[0] != String.Empty)
      {
        String strCollectionWeight = dataRow.GetString(strWeight);
        int iWeight;
        bool bParseSuccess = int.TryParse(strCollectionWeight, out iWeight);
        if (iWeight > 0)
        {
          additionalCollectionInfo = new AdditionalCollectionInfo();

          additionalCollectionInfo.Weight = iWeight;
          
          int iNumCollectionOptions = ary_strCollections.Length;
          if (iNumCollectionOptions == 1 && IsResource(ary_strCollections[0]))
          {
            additionalCollectionInfo.FixedCollection = new ResourceCollection(ary_strCollections[0], 1);
          }
          else
          {
            additionalCollectionInfo.PatternMatchers = new ThresholdPatternMatcher[iNumCollectionOptions];
            additionalCollectionInfo.TranslationMaps = new Dictionary<string, string>[iNumCollectionOptions];

            for (int iCurrentCollectionOption = 0; iCurrentCollectionOption < iNumCollectionOptions; iCurrentCollectionOption++)
            {
              String strCollectionOption = ary_strCollections[iCurrentCollectionOption];

              Dictionary<string, string> translationMap = ExtractVariableTranslations(ref strCollectionOption, strContext);
              
              try
              {
                additionalCollectionInfo.PatternMatchers[iCurrentCollectionOption] = new ThresholdPatternMatcher(strCollectionOption);
                additionalCollectionInfo.TranslationMaps[iCurrentCollectionOption] = translationMap;
              }
              catch (Exception)
              {
                throw;
              }
            }
          }
        }
      }

      return additionalCollectionInfo;
    }

    /// <summary>
    /// Returns null when the Resource cell is empty. A blank Max Final makes the count fixed at Min
    /// Final, which defaults to 0. A Function cell such as "Value*k|k{0.5:1.5}" keeps "Value*k" as
    /// the formula and adds k, ranging from 0.5 to 1.5, to the context. A repeated variable name
    /// within one context throws from Add.
    /// </summary>
    private ResourceInfo ParseResourceRow(Dictionary<String, String> dataRow, ResourceCollectionInfo pCollectionInfo, String strContext)
    {
      String strResource = "Resource";
      String strMinValue = "Min Final";
      String strMaxValue = "Max Final";
      String strValueFunction = "Function";

      ResourceInfo resourceInfo = null;

      String[] ary_strResourceOptions = null;

      String strResourceFunctionName;
      Object[] ary_oFunctionParameters;
      
      // Any cell containing '(' is treated as a function call here, so the plain option list is
      // read only when no name was found.
      GetResourceFunctionAndParameters(dataRow.GetString_Optional(strResource), out strResourceFunctionName, out ary_oFunctionParameters, strContext);

      if (strResourceFunctionName == null)
      {
        ary_strResourceOptions = dataRow.GetStringArray_Optional(strResource);
        if (ary_strResourceOptions.Length == 0 || string.IsNullOrEmpty(ary_strResourceOptions[0]))
        {
          ary_strResourceOptions = null;
        }
      }

      if ((strResourceFunctionName != null) || (ary_strResourceOptions != null))
      {
        resourceInfo = new ResourceInfo();
        resourceInfo.ResourceOptions = ary_strResourceOptions;
        resourceInfo.ResourceFunctionName = strResourceFunctionName;
        resourceInfo.ResourceFunctionParameters = ary_oFunctionParameters;
      
        resourceInfo.MinValue = dataRow.GetInt_Optional(strMinValue, 0);
      
        String strMaxVariance = dataRow.GetString_Optional(strMaxValue);
        if (String.IsNullOrEmpty(strMaxVariance))
        {
          resourceInfo.MaxValue = resourceInfo.MinValue;
        }
        else
        {
          resourceInfo.MaxValue = int.Parse(strMaxVariance);
        }

        resourceInfo.ValueFunction = dataRow.GetString_Optional(strValueFunction);
        if (String.IsNullOrEmpty(resourceInfo.ValueFunction))
        {
          resourceInfo.ValueFunction = null;
        }
        else
        {
          String[] ary_strTokens = resourceInfo.ValueFunction.Split(sc_ary_cValueFunctionVariableSeparators, StringSplitOptions.RemoveEmptyEntries);
          if (ary_strTokens.Length > 1)
          {
            resourceInfo.ValueFunction = ary_strTokens[0];
            
            if (pCollectionInfo.RandomVariables == null)
            {
              pCollectionInfo.RandomVariables = new Dictionary<String, Range<float>>();
            }

            for (int iToken = 1; iToken < ary_strTokens.Length; iToken++)
            {
              String strToken = ary_strTokens[iToken];
              int iBraceStart = strToken.IndexOf('{');
              int iBraceEnd = strToken.IndexOf('}');
              
              String strVariableName = strToken.Substring(0, iBraceStart).Trim();
              String strInnerBraceContents = strToken.Substring(iBraceStart + 1, iBraceEnd - iBraceStart - 1);
              int iColonStart = strInnerBraceContents.IndexOf(':');
              String strRandomMin = strInnerBraceContents.Substring(0, iColonStart);
              String strRandomMax = strInnerBraceContents.Substring(iColonStart + 1, strInnerBraceContents.Length - iColonStart - 1);

              float fRandomMin = float.Parse(strRandomMin.Trim());
              float fRandomMax = float.Parse(strRandomMax.Trim());

              pCollectionInfo.RandomVariables.Add(strVariableName, new Range<float>(fRandomMin, fRandomMax));
            }
          }
        }
      }

      return resourceInfo;
    }
    
    /// <summary>
    /// Removes a trailing parameter list from the entry and returns its renamings. For example,
    /// "Shop(Level:ItemLevel|Tier:Rank)" becomes "Shop" with {Level→ItemLevel, Tier→Rank}. With no
    /// '(' it returns null and leaves the entry unchanged; a repeated source name throws from Add.
    /// </summary>
    private Dictionary<string, string> ExtractVariableTranslations(ref string strCollection, String strContext)
    {
      Dictionary<string, string> dct_variableTranslation = null;
      int iParamsStart = strCollection.IndexOf('(');
      int iParamsEnd = strCollection.IndexOf(')');

      if (iParamsStart >= 0)
      {
        String strVariableTranslations =
          strCollection.Substring(iParamsStart + 1,iParamsEnd - iParamsStart - 1);

        strCollection =
          strCollection.Substring(0, iParamsStart );

        dct_variableTranslation = new Dictionary<string, string>();

        String[] translations = strVariableTranslations.Split(sc_ary_cInterVariableTranslationSeparators, StringSplitOptions.RemoveEmptyEntries);
        foreach (String translation in translations)
        {
          String[] tokens = translation.Split(sc_ary_cVariableToVariableTranslationSeparators, StringSplitOptions.RemoveEmptyEntries);
          dct_variableTranslation.Add(tokens[0].Trim(), tokens[1].Trim());
        }
      }
      return dct_variableTranslation;
    } 
  }
}
