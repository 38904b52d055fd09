/*
 * Loads the applicant rows for the interview-status grid and shapes them for display.
 * InterviewData runs GetData on its first read only, then groups and sorts the resulting list in a
 * ListCollectionView. GetData chooses between two SQL queries based on the static Data.UserID. It
 * maps each DataRow to an Interviewee, filling raw columns and derived display fields: result
 * label, status, date range, career text and interview kind. GetCareer turns a month count into
 * that career text. Every row's CompanyID reads the shared Data.CompanyID, which also filters the
 * non-manager query.
 */
using ValreVio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Data;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;

namespace ValreVio.Applicant
{
    // 면접현황 및 내부평가 등록
    public class ApplicantModel
    {
        /// <summary>
        /// Cache for the grid view. It stays null until the first read; after that the same view is
        /// returned, so a fresh query needs a new model instance.
        /// </summary>
        ICollectionView interviewData;

        public ICollectionView InterviewData
        {
            get
            {
                // The query runs only on the first read. Later reads return the cached view even
                // if the database has changed since.
                if (interviewData == null)
                {
                    List<Interviewee> list = GetData();
                    // The view wraps the list that GetData returned; grouping and sorting are
                    // applied on top of it.
                    interviewData = new ListCollectionView(list);
                    // Groups rows by interview round (fIdx), newest round first. The sort compares
                    // the rounds as numbers, so "10" sorts above "9".
                    interviewData.GroupDescriptions.Add(new PropertyGroupDescription("fIdx"));
                    ((ListCollectionView)interviewData).CustomSort = Comparer<Interviewee>.Create((a, b) => int.Parse(b.fIdx).CompareTo(int.Parse(a.fIdx)));
                }
                return interviewData;
            }
        }

        /// <summary>
        /// Builds one Interviewee per result row, in the query's order of ap_idx descending. The
        /// grid's custom sort then reorders the rows by round.
        /// </summary>
        private List<Interviewee> GetData()
        {
            List<Interviewee> list = new List<Interviewee>();
            // Used only for CompanyID, which reads Data.CompanyID on every access.
            Interviewee users = new Interviewee();

           
            SqlHelper mSqlHelper = SqlHelper.GetInstance();

            string _query = "";            
            // The two queries differ only in their WHERE clause. The manager account sees rows
            // whose member has m_level 1, while every other user sees only its own company's rows.
            if(Data.UserID == "manager")
            {
                // The inner join on interview keeps only applicants whose round links to an
                // interview row.
                _query = "                        " +
                    " select                                                    " +
                    " ap.ap_ai_result_check as ap_ai_result_check,  " +
                    " ap.ap_site as apsite,                                     " +
                    " ap.ap_idx as idx,                                         " +
                    " ap.f_idx as f_idx,                                        " +
                    " ap.ap_name as name,                                       " +
                    " ap.ap_title as job_title,                                 " +
                    " ap.ap_info as info,                                       " +
                    " ap.ap_phone as phone,                                     " +
                    " ap.ap_career as career,                                   " +
                    " ap.ap_age as age,                                         " +
                    " ap.ap_gender as gender,                                   " +
                    " ap.ap_hopeSalary as hopeSalary,                           " +
                    " ap.ap_job_category1 as category1,                        " +
                    " ap.ap_job_category2 as category2,                        " +
                    " ap.ap_status as status,                                   " +
                    " ap.ap_photo as photo,                                     " +
                    " ap.ap_education as education,                             " +
                    " ap.ap_school as school,                                   " +
                    " ap.ap_major as major,                                     " +
                    " ap.ap_personal_q_list as personal_q_list,                 " +
                    " ap.ap_personal_q_info as personal_q_info,                 " +
                    " f.f_manager as manager,                                   " +
                    " i.i_title as title,                                       " +
                    " f.i_idx as i_idx,                                         " +
                    " ap.ap_ai_result as ai_result,                             " +
                    " f.f_start_date as start_date,                             " +
                    " ap.ap_filename as ap_filename,                            " +
                    " f.f_end_date as end_date,                                 " +
                    " ap.c_idx as c_idx,                                        " +
                    " m.m_name                                                  " +
                    " from applicant ap                                         " +
                    " left join final_interview f on ap.f_idx = f.f_idx         " +
                    " join interview as i on f.i_idx = i.i_idx                  " +
                    " join member as m on ap.c_idx = m.c_idx                    " +
                    " where m.m_level = 1                                " +
                    " order by ap.ap_idx desc                                   " +
                    "";
            }else
            {
                // A null company ID becomes "" so EscapeString always gets a string. The escaped
                // value is placed inside single quotes.
                _query = "                        " +
                    " select                                                    " +
                    " ap.ap_ai_result_check as ap_ai_result_check,  " +
                    " ap.ap_site as apsite,                                     " +
                    " ap.ap_idx as idx,                                         " +
                    " ap.f_idx as f_idx,                                        " +
                    " ap.ap_name as name,                                       " +
                    " ap.ap_title as job_title,                                 " +
                    " ap.ap_info as info,                                       " +
                    " ap.ap_phone as phone,                                     " +
                    " ap.ap_career as career,                                   " +
                    " ap.ap_age as age,                                         " +
                    " ap.ap_gender as gender,                                   " +
                    " ap.ap_hopeSalary as hopeSalary,                           " +
                    " ap.ap_job_category1 as category1,                        " +
                    " ap.ap_job_category2 as category2,                        " +
                    " ap.ap_status as status,                                   " +
                    " ap.ap_photo as photo,                                     " +
                    " ap.ap_education as education,                             " +
                    " ap.ap_school as school,                                   " +
                    " ap.ap_major as major,                                     " +
                    " ap.ap_personal_q_list as personal_q_list,                 " +
                    " ap.ap_personal_q_info as personal_q_info,                 " +
                    " f.f_manager as manager,                                   " +
                    " i.i_title as title,                                       " +
                    " f.i_idx as i_idx,                                         " +
                    " ap.ap_ai_result as ai_result,                             " +
                    " f.f_start_date as start_date,                             " +
                    " ap.ap_filename as  ap_filename,                           " +
                    " f.f_end_date as end_date,                                 " +
                    " ap.c_idx as c_idx,                                        " +
                    " m.m_name   " +                                    
                    " from applicant ap                                         " +
                    " left  join final_interview f on ap.f_idx = f.f_idx                          " +
                    " join interview as i on f.i_idx = i.i_idx                  " +
                    " join member as m on ap.c_idx = m.c_idx                    " +
                    " where ap.c_idx = '"+ MySqlHelper.EscapeString(users.CompanyID ?? "") +"'" +
                    " order by ap.ap_idx desc                                   " +
                    "";
            }
            

            DataTable dt = mSqlHelper.ExecuteDataTable(_query);
            // A failed query yields an empty list, so the grid shows no rows.
            if (dt == null)
                return list;

            // 지원자번호 구하기용 초기화  
            SqlHelper newapp = SqlHelper.GetInstanceNewApp(true);
            foreach (DataRow row in dt.Rows)
            {
                Interviewee user = new Interviewee();

                // The manager sees the member name in both search-only columns, so searching
                // filters by member. Other users search by major, and schoolNameColumn stays null
                // for them.
                if(Data.UserID == "manager")
                {   
                   user.searchMajor     = row["m_name"].ToString();
                   user.schoolNameColumn = row["m_name"].ToString();
                }else
                {
                   user.searchMajor = row["major"].ToString();
                }





                user.apIdx = row["idx"].ToString();
                // The age cell must hold an integer. A NULL cell makes Convert.ToInt32 throw,
                // which stops the whole load.
                user.age = Convert.ToInt32(row["age"]);
                user.hopeSalary = row["hopeSalary"].ToString();
                user.ai_result = row["ai_result"].ToString();
                user.gender = row["gender"].ToString();
                
                // Status is set here so the re-exam branch below can overwrite it.
                user.status = row["status"].ToString();
                
                // The branches are checked in order. For example, ai_result "재응시요청/x" on a row
                // with name N and idx 17 becomes "N/17/재응시요청/x", with both status and message set
                // to "재응시요청".
                if (row["ai_result"].ToString() == "발송전")
                {
                    user.ai_resultMessage = "발송전";
                }
                else if (row["ai_result"].ToString().Contains("재응시요청/"))
                {
                    user.ai_resultMessage = "재응시요청";
                    user.status = "재응시요청";
                    user.ai_result = row["name"].ToString() + "/" + row["idx"].ToString() + "/" + row["ai_result"].ToString();
                     
                }
                else if (row["ap_ai_result_check"].ToString() != "1" || row["ap_ai_result_check"].ToString() == "")
                {
                    user.ai_resultMessage = "미열람";
                }else
                {
                    user.ai_resultMessage = "보기";
                }
                    

                user.fIdx = row["f_idx"].ToString();
                // This assumes each date's text starts with a four-digit year and has at least ten
                // characters. A "yyyy-MM-dd…" value gives "yy-MM-dd~yy-MM-dd"; shorter text makes
                // Substring throw.
                string dateRange = row["start_date"].ToString().Substring(2, 8) + "~" + row["end_date"].ToString().Substring(2, 8);
                dateRange = dateRange.Trim();

                
                user.date = dateRange;
                // The first ten characters keep the full yyyy-MM-dd part of each date.
                user.startDate = row["start_date"].ToString().Substring(0, 10);
                user.endDate = row["end_date"].ToString().Substring(0, 10);

                user.manager = row["manager"].ToString();
                user.name = row["name"].ToString();
                // An empty or NULL career cell counts as 0 months, which GetCareer shows as "신입".
                if (row["career"].ToString() == "")
                    user.intCareer = 0;
                else
                    user.intCareer = Convert.ToInt32(row["career"]);

                user.career = GetCareer(user.intCareer);
                user.phone = row["phone"].ToString();
                user.photo = row["photo"].ToString();
                user.education = row["education"].ToString();
                user.school = row["school"].ToString();
                user.major = row["major"].ToString();
                user.hopeSalary = row["hopeSalary"].ToString();
                user.interviewTitle = row["title"].ToString();
                user.jobTitle = row["job_title"].ToString();
                user.personal_q_info = row["personal_q_info"].ToString();
                user.fileName = row["ap_filename"].ToString();

                

                // The kind depends only on whether the job title contains "연습용".
                if (user.jobTitle.Contains("연습용"))
                {
                    user.kind = "연습 면접";
                }
                else
                {
                    user.kind = "채용 면접";
                }

                
                list.Add(user);
            }
            return list;
        }



        /// <summary>
        /// Converts months to text. For example, 0 gives "신입", 7 gives "7개월", 12 gives "1년" and 30
        /// gives "2년 6개월". Any value below 12, including a negative one, takes the months branch.
        /// </summary>
        public string GetCareer(int value)
        {
            string _strVal = "미입력";
            if (value == 0)
                _strVal = "신입";
            else if (value < 12)
                _strVal = value.ToString() + "개월";
            else
            {
                // Integer division gives whole years, and the remainder is appended only when it
                // is nonzero.
                _strVal = (value / 12).ToString() + "년";

                if (value % 12 != 0)
                    _strVal = _strVal + " " + (value % 12).ToString() + "개월";
            }
            return _strVal;
        }

        // 면접 결과 보고서 평가 점수 정렬시 int 정렬되는거 float 으로 정렬하기 위해
        private double GetScore(string val, string keyword)
        {
            double _score = 0;
            if (val.Split(':').Length == 2)
            {
                double.TryParse(val.Split(':')[1].Replace("\"", ""), out _score);
                _score = _score / 5;

            }
            return _score;
        }
    }

    // 심화옵션 리스트 형태 구조체 설정
    public class FilterItem
    {
        /// <summary>
        /// Label shown for a filter option.
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// Test applied to each row object; true keeps the row.
        /// </summary>
        public Predicate<Object> Filter { get; set; }
    }

    // 데이터셋 반환 리스트 형태
    public class Interviewee
    {        
        /// <summary>
        /// Read live from the shared static, so every row reports the current company rather than a
        /// stored value.
        /// </summary>
        public string CompanyID { get { return Data.CompanyID; } }         // 데이터셋
        public string groupIdx { get; set; }
        public string apIdx { get; set; }      
        public string date { get; set; }                // 데이터셋
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string jobTitle { get; set; }            // 데이터셋
        public string gender { get; set; }              // 데이터셋
        public string interviewTitle { get; set; }      // 데이터셋 

        public string name { get; set; }                // 데이터셋

        public string photo { get; set; }
        public int age { get; set; }
        public string phone { get; set; }
        /// <summary>
        /// Career in months. The career text is derived from it.
        /// </summary>
        public int intCareer { get; set; }

        public string career { get; set; }              // 데이터셋

        public string hopeSalary { get; set; }
        public string education { get; set; }
        public string school { get; set; }
        public string major { get; set; }
        public string status { get; set; }
        /// <summary>
        /// For re-exam rows this holds "name/idx/raw result" instead of the raw value.
        /// </summary>
        public string ai_result { get; set; }
        /// <summary>
        /// Display label chosen in GetData: 발송전, 재응시요청, 미열람 or 보기.
        /// </summary>
        public string ai_resultMessage { get; set; }
        public string ai_reSend { get; set; }
        public string manager { get; set; }

        // 인터뷰 개인정보질문. personal_q_info
        public string personal_q_info { get; set; }
        public string personalQuestion1 { get; set; }
        public string personalQuestion2 { get; set; }
        public string personalQuestion3 { get; set; }

        public string fileName { get; set; }


        /// <summary>
        /// Group and sort key. The sort parses it with int.Parse, so a non-numeric or empty value
        /// throws when sorting.
        /// </summary>
        public string fIdx { get; set; }                // 데이터셋
        public string kind { get; set; }


        // 내부평가용 항목
        public string grade { get; set; }
        public string rank { get; set; }
        public double totalScore { get; set; }
        public double activity { get; set; }
        public double alacrity { get; set; }
        public double stability { get; set; }
        public double willpower { get; set; }
        public double attraction { get; set; }
        public double affirmative { get; set; }
        public double reliability { get; set; }
        public double aggressiveness { get; set; }

        // 검색 전용
        public string schoolNameColumn { get; set; } // 채용 명 컬럼실명
        public string searchMajor { get; set; }            // 전공 컬럼실명
    }
}
