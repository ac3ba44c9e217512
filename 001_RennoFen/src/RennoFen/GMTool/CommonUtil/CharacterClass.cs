/*
 * Models character jobs as a fixed enum whose numbers encode a tree. Values 0 to 4 are roots, job
 * n advances to 2n+3 and 2n+4, and adding 8 gives the next tier down the same line. CharacterClass
 * is a lazily created singleton that builds one CharacterJob, with its localized name, for each
 * enum value. Its previous-job, root and group methods work purely by arithmetic on these numbers.
 */
using System;
using System.Collections.Generic;

using System.Data;

using System.Collections;
using RennoFen.GMTool.BaseData;

namespace RennoFen.GMTool.CommonUtil
{
    public enum JobType
    {
        아라고뉴 = 0,
        가디언,
        파이터,
        아처,
        메이지,
        다크스토커,
        배찌,
        러너,
        대장장이,
        길드시어,
        파이터_1,
        파이터_2,
        아처_1,
        아처_2,
        메이지_1,
        메이지_2,
        마왕,
        소환사,
        다크스토커_1,
        다크스토커_2,
        배찌_1,
        배찌_2,
        러너_1,
        러너_2,
        대장장이_1,
        대장장이_2,
        로랑시아
    }
    public class CharacterJob
    {
        private JobType jobType;
        private string jobName;

        public JobType Type 
        {
            get
            {
                return jobType;
            }
            set
            {
                jobType = value;
            }
        }
        public string JobName
        {
            get
            {
                return jobName;
            }
            set
            {
                jobName = value;
            }
        }
        
        /// <summary>
        /// Indexed by the JobType value in the constructor, so value 0 gets the literal nothing. As
        /// an instance field initializer, these Language lookups run again for every CharacterJob
        /// created.
        /// </summary>
        private string[] jobNameCollection = new string[]{
            "nothing",
            Language.Instance.GetLang(1440),
            Language.Instance.GetLang(1716),
            Language.Instance.GetLang(1804),
            Language.Instance.GetLang(1060),
            Language.Instance.GetLang(1791),
            Language.Instance.GetLang(1273),
            Language.Instance.GetLang(1705),
            Language.Instance.GetLang(1425),
            Language.Instance.GetLang(1658),
            Language.Instance.GetLang(1045),
            Language.Instance.GetLang(1049),
            Language.Instance.GetLang(1061),
            Language.Instance.GetLang(1627),
            Language.Instance.GetLang(1845),
            Language.Instance.GetLang(1520),
            Language.Instance.GetLang(1043),
            Language.Instance.GetLang(1047),
            Language.Instance.GetLang(1443),
            Language.Instance.GetLang(1052),
            Language.Instance.GetLang(1053),
            Language.Instance.GetLang(1525),
            Language.Instance.GetLang(1267),
            Language.Instance.GetLang(1897),
            Language.Instance.GetLang(1523),
            Language.Instance.GetLang(1608),
            Language.Instance.GetLang(1741),
            Language.Instance.GetLang(1248),
            Language.Instance.GetLang(1638)
        };

        public CharacterJob(JobType jobType)
        {
            this.jobType = jobType;
            this.jobName = jobNameCollection[(int)jobType];
        }
    }
    public class CharacterClass
    {
        /// <summary>
        /// _ROOTCNT is the highest root value and _SUBCNT the step between tiers. _DEPTH is both
        /// the offset in 2n+3 and the number of tiers counted by getGroupTypeList.
        /// </summary>
        private const int _ROOTCNT = 4;
        private const int _SUBCNT = 8;
        private const int _DEPTH = 3;

        private static CharacterClass instance = null;

        private SortedList<JobType,CharacterJob> jobList;

        public static CharacterClass Instance
        {
            get
            {
                if (instance == null) instance = new CharacterClass();
                return instance;
            }
        }

        /// <summary>
        /// One row per enum value in ascending numeric order: text is the enum name and value is
        /// its number as a string, e.g. 가디언 and "1".
        /// </summary>
        public DataTable GetJobList()
        {
            DataTable dt = new DataTable();

            DataUtil.Instance.addColumn(dt, "text", typeof(string));
            DataUtil.Instance.addColumn(dt, "value", typeof(string));

            DataRow dr;
            foreach(JobType jType in Enum.GetValues(typeof(JobType)))
            {
                dr = dt.NewRow();
                dr["text"] = jType.ToString();
                dr["value"] = ((int)jType).ToString();
                dt.Rows.Add(dr);
            }
            return dt;
        }
        #region GetCharacterJob
        /// <summary>
        /// The SortedList indexer throws KeyNotFoundException for a number that is not a JobType
        /// value.
        /// </summary>
        public CharacterJob GetCurrentJob(JobType cJobType)
        {
            return jobList[cJobType];
        }
        /// <summary>
        /// 이전 직 정보요
        /// </summary>
        /// <param name="cJobType"></param>
        /// <returns></returns>
        public CharacterJob GetPreviousJob(JobType cJobType)
        {
            // A third-tier job steps back by 8, a root has no previous job, and a second-tier job
            // n maps to (n-3)/2. For example, 13 gives 5, 5 gives 1 and 1 gives null.
            int intType = (int)cJobType;
   
            if (intType > _ROOTCNT + _SUBCNT)
            {
                return jobList[(JobType)(intType - _SUBCNT)];
            }
            if (intType <= _ROOTCNT)
            {
                return null;
            }
            return jobList[(JobType)((intType - _DEPTH) / 2)];
        }

        public List<CharacterJob> GetJobGroup(JobType currentJob)
        {
            JobType rootType = getRootJobType(currentJob);
            List<CharacterJob> rst = new List<CharacterJob>();

            foreach (JobType j in getGroupTypeList(rootType))
            {
                rst.Add(jobList[j]);
            }

            return rst;
        }
        #endregion

        private CharacterClass()
        {
            initCharacterJob();
        }

        private void initCharacterJob()
        {
            jobList = new SortedList<JobType,CharacterJob>();
            foreach(JobType jType in Enum.GetValues(typeof(JobType)))
            {
                jobList.Add(jType,new CharacterJob(jType));
            }
        }

        /// <summary>
        /// Walks up the tree recursively until the value is 4 or less; e.g. 14 becomes 6, then
        /// (6-3)/2 = 1, which is a root.
        /// </summary>
        private JobType getRootJobType(JobType currentJob)
        {
            int intType = (int)currentJob;
            if (intType <= _ROOTCNT) return currentJob;

            int tempInt = intType;
            if (intType > _ROOTCNT + _SUBCNT)
            {
                tempInt = intType - _SUBCNT;
            }
            return getRootJobType((JobType)((tempInt - _DEPTH) / 2));

        }
        /// <summary>
        /// For root r returns r, 2r+3, 2r+4, then each child plus 8. The loop runs once because
        /// _DEPTH-1 is 2, so root 1 gives [1, 5, 6, 13, 14].
        /// </summary>
        private List<JobType> getGroupTypeList(JobType rootType)
        {
            int intType = (int)rootType;
            int seed = intType * 2 + 3;
            int seed2 = intType * 2 + 4;

            List<JobType> rst = new List<JobType>();
            rst.Add(rootType);
            rst.Add((JobType)seed);
            rst.Add((JobType)seed2);

            for (int i = 1; i < _DEPTH-1 ; i++)
            {
                seed = seed + _SUBCNT;
                seed2 = seed2 + _SUBCNT;
                rst.Add((JobType)seed);
                rst.Add((JobType)seed2);
            }
            return rst;
        }


    }
}
