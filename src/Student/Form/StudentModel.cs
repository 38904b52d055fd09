/*
 * Builds the interview result list a view model shows. The constructor calls GetData, which picks
 * an all-schools query when Data.SchoolCode is empty and a single-school query otherwise, loads
 * university rows for name lookups, and maps each result row into a Student with labels for
 * status, report state and interview kind, a major or grade/class label, a photo address and eight
 * emotion scores parsed from the analysis text. GetData also sets schoolName as a side effect and
 * returns the list newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Core;
using DevExpress.Data;
using System.Runtime.CompilerServices;
using System.Data;
using ValreVio.Login;
using ValreVio.Student;
using ValreVio.Interview;

namespace ValreVio.Student.Form
{
    public class StudentModel : ViewModelBase
    {
        /// <summary>
        /// Set by GetData: a fixed manager label when the school code is empty, otherwise the
        /// uni_name of the first row for that code.
        /// </summary>
        public string schoolName { get; set; }

        /// <summary>
        /// Null when GetData returned null, which happens only when the result query gives no
        /// table; an empty table yields an empty collection.
        /// </summary>
        public ObservableCollection<Student> InterviewResultList { get; set; }

        public StudentModel()
        {
            var list = GetData();
            if(list == null)
            {
                InterviewResultList = null;
            }
            else
            {
                InterviewResultList = new ObservableCollection<Student>(list);
            }
            
            
        }

        public List<Student> GetData()
        {
            List<Student> result = new List<Student>();

            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);
            // Created only to read SchoolCode, which comes from Data.SchoolCode.
            Student student = new Student();
            string query = "";

            // 매니저 관리자인 경우
            if(student.SchoolCode == "")
            {
                // Manager query: any school whose code is non-empty and appears in a university
                // row with uni_type other than 'B'. Both queries keep only status above 3, report
                // type 'T' and thumbnail file type 'A'; the per-school one also needs delyn 'N'
                // and mem_ex_1 equal to the code, inserted without quotes.
                query = "select m.mem_name as name,  a.idx as aidx, a.app_reg_date as date, a.app_type as type, m.idx as midx, m.mem_tel as phone, m.mem_email as email,  m.mem_pay as salary,  m.mem_education as education,  m.mem_address as address, m.mem_gender as gender , m.mem_age as age,  m.mem_ex_1 as school, m.mem_ex_2 as major,  m.mem_ex_3 as schoolNumber, r.repo_analysis as result, r.repo_process as process, f.file_save_name as photo, a.app_iv_stat as status from iv_member as m join iv_applier as a on a.mem_idx = m.idx join iv_report_result as r on a.idx = r.applier_idx join (select file_save_name,file_type,idx from  iv_file ) as f on a.file_idx_thumb = f.idx where (a.app_iv_stat != 5 or a.app_iv_stat != -1) and a.app_iv_stat > 3 and r.que_type = 'T' and f.file_type = 'A' and m.mem_ex_1 is not null and mem_ex_1 !=''  and mem_ex_1 in (select uni_code from iv_university where  uni_type!='B') order by  m.mem_ex_2";
            }
            else
            {
                query = "select m.mem_name as name,  a.idx as aidx, a.app_reg_date as date, a.app_type as type, m.idx as midx, m.mem_tel as phone, m.mem_email as email,  m.mem_pay as salary,  m.mem_education as education,  m.mem_address as address, m.mem_gender as gender , m.mem_age as age,  m.mem_ex_1 as school, m.mem_ex_2 as major,  m.mem_ex_3 as schoolNumber, r.repo_analysis as result, r.repo_process as process, f.file_save_name as photo, a.app_iv_stat as status from iv_member as m join iv_applier as a on a.mem_idx = m.idx join iv_report_result as r on a.idx = r.applier_idx join (select file_save_name,file_type,idx from  iv_file ) as f on a.file_idx_thumb = f.idx where (a.app_iv_stat != 5 or a.app_iv_stat != -1) and a.app_iv_stat > 3 and a.delyn = 'N' and r.que_type = 'T' and mem_ex_1 = " + student.SchoolCode.ToString() + " and f.file_type = 'A' order by  m.mem_ex_2  ";
            }

            // The null check on this table comes after the lookups below, so schoolName is set
            // even when null is returned.
            DataTable table = sql.ExecuteDataTable(query);

            DataTable schoolTable = null;
            DataTable universityTable = null;

            if (student.SchoolCode == "")
            {
                // In manager mode the whole university list is loaded once and filtered per row
                // with DataTable.Select.
                universityTable = sql.ExecuteDataTable("select idx, uni_name, uni_code, uni_major_code, uni_major  from iv_university WHERE uni_type not in ('B')");
                schoolName = "하이버프인터뷰 매니저 관리자";
            }
            else
            {
               schoolTable = sql.ExecuteDataTable("select uni_name, idx, uni_major from iv_university where uni_code = " + student.SchoolCode.ToString());
                schoolName = schoolTable.Rows[0]["uni_name"].ToString();
            }
            
            if (table == null)
            {
                return null;
            }

            // majorRows is assigned inside the if conditions below; with short-circuit evaluation
            // it is reassigned only when every earlier clause holds.
            DataRow[] majorRows = null;
            DataRow[] schoolRows = null;
            foreach (DataRow row in table.Rows)
            {

                

                Student interviewResult = new Student();

                interviewResult.aidx = row["aidx"].ToString();
                interviewResult.midx = row["midx"].ToString();
                interviewResult.age = row["age"].ToString();
                interviewResult.hopeSalary = row["salary"].ToString();
                interviewResult.gender = row["gender"].ToString();
                // Process "1" and "2" get labels, and only "2" gets a report link built from midx
                // and aidx; any other value gets the unpublished label.
                if (row["process"].ToString() == "1")
                {
                    interviewResult.ai_result ="발송전"; 
                }
                else if (row["process"].ToString() == "2")
                {
                    interviewResult.ai_result = "보기";
                    interviewResult.ai_reporturl = "https://interview.tallerex.example/linkSchool?midx=" + interviewResult.midx + "&aidx=" + interviewResult.aidx;
                }
                else
                {
                    interviewResult.ai_result = "미발행";
                }

                // Status "4" and "5" get labels; any other status leaves status null.
                if (row["status"].ToString() == "4")
                {
                    interviewResult.status = "A.I. 면접완료";
                }
                else if(row["status"].ToString() == "5")
                {
                    interviewResult.status = "A.I. 분석불가";
                }

                interviewResult.date = row["date"].ToString();
                interviewResult.name = row["name"].ToString();
                interviewResult.phone = row["phone"].ToString();
                interviewResult.schoolNumber = row["schoolNumber"].ToString();
                interviewResult.photo = row["photo"].ToString();
                interviewResult.education = row["education"].ToString();
                // Every row gets schoolName, which in manager mode is the fixed label rather than
                // the row's own school.
                interviewResult.school = schoolName;

                // schoolNumber is read as grade/class, e.g. "3/2" splits into ["3","2"] and
                // becomes "3학년2반" when no major name is found.
                string[] split = interviewResult.schoolNumber.Split("/");

                if (student.SchoolCode == "")
                {
                    // The row's school code is matched against uni_code; a major is looked up by
                    // idx in the same table only when that school has a non-empty uni_major_code.
                    schoolRows = universityTable.Select("uni_code = '" + row["school"]?.ToString() + "'");

                    if(!string.IsNullOrEmpty(schoolRows[0]["uni_major_code"].ToString()) && !string.IsNullOrEmpty(row["major"].ToString())
                        && (majorRows = universityTable.Select("idx = '" + row["major"]?.ToString() + "'")).Length > 0)
                    {
                        interviewResult.major = majorRows[0]["uni_major"].ToString().Trim();
                    }
                    else if (split.Length > 1)
                    {
                        interviewResult.major = split[0] + "학년" + split[1] + "반";
                    }

                    // In manager mode both searchMajor and Mmajor hold the school name; in the
                    // school branch searchMajor holds the major and Mmajor the university name.
                    interviewResult.searchMajor = schoolRows[0]["uni_name"].ToString().Trim();
                    interviewResult.Mmajor = schoolRows[0]["uni_name"].ToString().Trim();

                }
                else
                {
                    // Here the major idx is looked up in the single school's table, which has idx,
                    // uni_name and uni_major.
                    if (!string.IsNullOrEmpty(row["major"].ToString())
                        && (majorRows = schoolTable.Select("idx = '" + row["major"].ToString() + "'")).Length > 0)
                    {
                        interviewResult.major = majorRows[0]["uni_major"].ToString().Trim();
                        interviewResult.searchMajor = majorRows[0]["uni_major"].ToString().Trim();
                        interviewResult.Mmajor = majorRows[0]["uni_name"].ToString().Trim();
                    }
                    else if (split.Length > 1)
                    {
                        interviewResult.major = split[0] + "학년" + split[1] + "반";
                        interviewResult.searchMajor = split[0] + "학년" + split[1] + "반";
                    }
                }
              

                // Replaces the raw file name set above with the media host address followed by the
                // file name.
                interviewResult.photo = "https://media.tallerex.example/" + row["photo"].ToString();

                // The analysis text is treated as flat "key":value pairs: braces removed, then
                // split on commas. For {"activity":"4.5","sum":3.14159,"grade":"B"} the items give
                // activity 0.9, score "3.142" and grade B. The first key in this chain that an
                // item contains wins.
                foreach (string item in row["result"].ToString().Replace("{", "").Replace("}", "").Split(','))
                {
                    // 감성 8개 타입
                    if (item.Contains("activity"))
                    {
                        interviewResult.activity = GetScore(item, "activity");
                    }
                    else if (item.Contains("alacrity"))
                    {
                        interviewResult.alacrity = GetScore(item, "alacrity");
                    }
                    else if (item.Contains("stability"))
                    {
                        interviewResult.stability = GetScore(item, "stability");
                    }
                    else if (item.Contains("willpower"))
                    {
                        interviewResult.willpower = GetScore(item, "willpower");
                    }
                    else if (item.Contains("attraction"))
                    {
                        interviewResult.attraction = GetScore(item, "attraction");
                    }
                    else if (item.Contains("affirmative"))
                    {
                        interviewResult.affirmative = GetScore(item, "affirmative");
                    }
                    else if (item.Contains("reliability"))
                    {
                        interviewResult.reliability = GetScore(item, "reliability");
                    }
                    else if (item.Contains("aggressiveness"))
                    {
                        interviewResult.aggressiveness = GetScore(item, "aggressiveness");
                    }
                    else if (item.Contains("sum"))
                    {
                        // Rounds to three decimals; quotes are not stripped here, unlike the
                        // scores and grade.
                        interviewResult.score = Math.Round(Convert.ToDouble(item.Split(':')[1]), 3).ToString();
                    }
                    else if (item.Contains("grade"))
                    {
                        interviewResult.grade = item.Split(':')[1].Replace("\"", "");
                    }
                }

                // Application types M, C and A map to personal, company and mock interview labels;
                // any other type leaves kind null.
                if (row["type"].ToString() == "M")
                {
                    interviewResult.kind = "개인면접";
                }
                else if (row["type"].ToString() == "C")
                {
                    interviewResult.kind = "기업면접";
                }
                else if (row["type"].ToString() == "A")
                {
                    interviewResult.kind = "모의면접";
                }

                result.Add(interviewResult);
                
            }

            // Newest first; dates that do not parse sort as DateTime.MinValue, so they fall to the
            // end.
            return result.OrderByDescending(x => DateTime.TryParse(x.date, out DateTime date) ? date : DateTime.MinValue).ToList();
        }


        /// <summary>
        /// The item must split into exactly two parts on ':'; the value has its quotes removed, is
        /// parsed and divided by 5, e.g. "4.5" gives 0.9. A failed parse gives 0.
        /// </summary>
        private double GetScore(string val, string keyword)
        {
            double result = 0;

            if (val.Split(':').Length == 2)
            {
                double.TryParse(val.Split(':')[1].Replace("\"",""), out result);
                result = result / 5;
            }

            return result;
        }

  
    }

    /// <summary>
    /// One interview result row as the list shows it; every field is a string except the eight
    /// scores.
    /// </summary>
    public class Student
    {
        /// <summary>
        /// Not stored per instance; it reads the shared Data.SchoolCode on every access.
        /// </summary>
        public string SchoolCode
        {
            get { return Data.SchoolCode;  }
        }

        public string aidx { get; set; }

        public string midx { get; set; }

        public string date { get; set; }

        public string school { get; set; }

        public string schoolNumber { get; set; }

        public string major { get; set; }

        public string gender { get; set; }

        public string kind { get; set; }

        public string jobCategory { get; set; }

        public string name { get; set; }

        public string photo { get; set; }

        public string age { get; set; }

        public string phone { get; set; }

        public string hopeSalary { get; set; }

        public string education { get; set; }

        public string score { get; set; }

        public string grade { get; set; }

        public string status { get; set; }


        public string ai_result { get; set; }

        /// <summary>
        /// Set only when the report process value is "2".
        /// </summary>
        public string ai_reporturl { get; set; }

        public string fIdx { get; set; }

        public string mainSchoolName { get; set; }

        public string searchMajor { get; set; }

        public string Mmajor { get; set; }

        /// <summary>
        /// These eight scores hold the parsed value divided by 5, or 0 when the key is absent or
        /// unparseable.
        /// </summary>
        public double activity { get; set; }

        public double alacrity { get; set; }

        public double stability { get; set; }

        public double willpower { get; set; }

        public double attraction { get; set; }

        public double affirmative { get; set; }

        public double reliability { get; set; }

        public double aggressiveness { get; set; }
    }



}
