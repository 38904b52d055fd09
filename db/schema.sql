-- ValreVio schema for MariaDB 10.11: MAIN = valrevio, APP = valrevio_app.
-- Safe to load more than once.
-- sql_mode: the 10.11 default (no ONLY_FULL_GROUP_BY, no NO_BACKSLASH_ESCAPES);
-- db/setup.sh also sets it globally.

SET SESSION sql_mode = 'STRICT_TRANS_TABLES,ERROR_FOR_DIVISION_BY_ZERO,NO_AUTO_CREATE_USER,NO_ENGINE_SUBSTITUTION';
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

CREATE DATABASE IF NOT EXISTS valrevio DEFAULT CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS valrevio_app DEFAULT CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;

-- ---------------------------------------------------------------------------
-- MAIN (valrevio)
-- ---------------------------------------------------------------------------
USE valrevio;

CREATE TABLE IF NOT EXISTS applicant (
  ap_idx              INT NOT NULL AUTO_INCREMENT,
  f_idx               INT NULL,
  c_idx               INT NOT NULL,
  ap_site             VARCHAR(50) NULL,
  ap_title            VARCHAR(255) NOT NULL DEFAULT '',
  ap_name             VARCHAR(50) NULL,
  ap_phone            VARCHAR(20) NULL,
  ap_photo            VARCHAR(500) NULL,
  ap_age              INT NOT NULL DEFAULT 0,
  ap_gender           VARCHAR(10) NULL,
  ap_career           INT NULL,
  ap_hopeSalary       VARCHAR(100) NULL,
  ap_school           VARCHAR(100) NULL,
  ap_major            VARCHAR(100) NULL,
  ap_education        VARCHAR(100) NULL,
  ap_address          VARCHAR(255) NULL,
  ap_status           VARCHAR(50) NULL,
  ap_job_category1    VARCHAR(100) NULL,
  ap_job_category2    VARCHAR(100) NULL,
  ap_job_category3    VARCHAR(100) NULL,
  ap_jidx             VARCHAR(11) NULL,          -- may be '' (APP iv_job_category.idx)
  ap_personal_q_info  VARCHAR(500) NULL,
  ap_personal_q_list  TEXT NULL,
  ap_info             TEXT NULL,
  ap_ai_result        VARCHAR(1000) NULL,
  ap_ai_result_check  TINYINT NOT NULL DEFAULT 0, -- plain TINYINT: compared to "1"
  ap_resume_info      VARCHAR(255) NULL,
  ap_filename         VARCHAR(500) NULL,
  PRIMARY KEY (ap_idx),
  KEY ix_applicant_c_idx (c_idx),
  KEY ix_applicant_f_idx (f_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS final_interview (
  f_idx            INT NOT NULL AUTO_INCREMENT,
  i_idx            INT NOT NULL,
  c_idx            INT NOT NULL,
  f_start_date     DATETIME NOT NULL,
  f_end_date       DATETIME NOT NULL,
  f_manager        VARCHAR(100) NULL,
  f_writer         VARCHAR(50) NULL,
  f_manager_phone  VARCHAR(20) NULL,
  f_manager_email  VARCHAR(100) NULL,
  f_report_send    TINYINT NOT NULL DEFAULT 1,
  f_q_list         TEXT NULL,
  f_job_step       VARCHAR(50) NULL,
  f_answer_time    INT NULL,
  PRIMARY KEY (f_idx),
  KEY ix_final_interview_c_idx (c_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS interview (
  i_idx            INT NOT NULL AUTO_INCREMENT,
  c_idx            INT NOT NULL,
  i_title          VARCHAR(255) NOT NULL DEFAULT '',
  i_ai             TINYINT(1) NOT NULL DEFAULT 1,
  i_opportunity    TINYINT(1) NOT NULL DEFAULT 1,
  ic_category      VARCHAR(100) NOT NULL DEFAULT '',
  i_question_list  TEXT NULL,                     -- comma list of APP iv_question.idx
  i_memo           TEXT NULL,
  i_writer         VARCHAR(50) NULL,
  i_date           DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (i_idx),
  KEY ix_interview_c_idx (c_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS interview_category (
  ic_idx       INT NOT NULL AUTO_INCREMENT,
  ic_category  VARCHAR(100) NOT NULL,
  c_idx        INT NOT NULL,                      -- 1 = shared by all companies
  PRIMARY KEY (ic_idx),
  UNIQUE KEY ux_interview_category (c_idx, ic_category)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS member (
  m_idx              INT NOT NULL AUTO_INCREMENT,
  c_idx              INT NOT NULL,
  m_id               VARCHAR(50) NOT NULL,        -- = APP iv_university.uni_url
  m_pwd              VARCHAR(255) NOT NULL,
  m_name             VARCHAR(100) NOT NULL DEFAULT '',
  m_mobile           VARCHAR(20) NULL,
  m_mail             VARCHAR(100) NULL,
  m_agree_service    TINYINT(1) NOT NULL DEFAULT 0,
  m_agree_sms        TINYINT(1) NOT NULL DEFAULT 0,
  m_agree_email      TINYINT(1) NOT NULL DEFAULT 0,
  m_visit_count      INT NOT NULL DEFAULT 0,
  m_visit_date       DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  m_resigter_date    DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  m_pwd_last_change  DATETIME NULL,
  m_level            TINYINT NOT NULL DEFAULT 1,
  PRIMARY KEY (m_idx),
  KEY ix_member_m_id (m_id),
  KEY ix_member_c_idx (c_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS company (
  c_idx            INT NOT NULL AUTO_INCREMENT,
  c_name           VARCHAR(100) NOT NULL DEFAULT '',
  c_number         VARCHAR(20) NULL,
  c_address        VARCHAR(255) NULL,
  c_serial_number  VARCHAR(50) NULL,
  c_resigter_date  VARCHAR(40) NULL,              -- culture-formatted DateTime.ToString()
  c_expire_date    VARCHAR(40) NULL,              -- culture-formatted DateTime.ToString()
  c_cp_use_cnt     INT NULL,
  PRIMARY KEY (c_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS coupon (
  cp_idx            INT NOT NULL AUTO_INCREMENT,
  cp_serial_number  VARCHAR(50) NOT NULL,
  cp_cnt            INT NULL,
  PRIMARY KEY (cp_idx),
  KEY ix_coupon_serial (cp_serial_number)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS applicant_direct (
  ap_idx          INT NOT NULL AUTO_INCREMENT,
  c_idx           INT NOT NULL,
  ap_site         VARCHAR(50) NULL,
  ap_title        VARCHAR(255) NULL,
  ap_name         VARCHAR(50) NULL,
  ap_phone        VARCHAR(20) NULL,
  ap_age          VARCHAR(10) NOT NULL DEFAULT '',  -- blank Excel cell gives ''
  ap_gender       VARCHAR(10) NOT NULL DEFAULT '',
  ap_career       VARCHAR(50) NULL,                 -- '', '신입' or a number
  ap_address      VARCHAR(255) NULL,
  ap_education    VARCHAR(100) NULL,
  ap_major        VARCHAR(100) NULL,
  ap_school       VARCHAR(100) NULL,
  ap_hope_salary  VARCHAR(100) NULL,
  ap_status       VARCHAR(50) NULL,
  ap_resume       VARCHAR(500) NULL,
  date            DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ap_idx),
  KEY ix_applicant_direct_c_idx (c_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS login_log (
  idx          INT NOT NULL AUTO_INCREMENT,
  m_id         VARCHAR(50) NULL,
  c_idx        INT NULL,
  date         DATETIME NULL,
  logout_date  DATETIME NULL,
  PRIMARY KEY (idx),
  KEY ix_login_log_c_idx (c_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS login_result (
  idx           INT NOT NULL AUTO_INCREMENT,
  login_id      VARCHAR(50) NULL,
  login_ip      VARCHAR(45) NULL,
  login_result  TINYINT(1) NULL,
  login_reason  TINYINT NULL,
  date          DATETIME NULL,
  PRIMARY KEY (idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS job_category (
  jc_idx       INT NOT NULL AUTO_INCREMENT,
  jc_category  VARCHAR(100) NULL,
  jc_step1     INT NULL,
  jc_step2     INT NULL,
  PRIMARY KEY (jc_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS question (
  q_idx              INT NOT NULL AUTO_INCREMENT,
  qt_category        VARCHAR(50) NULL,
  q_personal_q_info  VARCHAR(500) NULL,
  c_idx              INT NULL,
  PRIMARY KEY (q_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Seed rows. c_idx 1 is the shared/administrator company: reserving it keeps the
-- first registered company from owning the shared categories and interview 1.
INSERT IGNORE INTO company (c_idx, c_name) VALUES (1, '관리자');
-- Random-question sends write i_idx 1; the applicant list inner-joins interview.
INSERT IGNORE INTO interview (i_idx, c_idx, i_title, ic_category) VALUES (1, 1, '랜덤 질문', '공통');
INSERT IGNORE INTO interview_category (c_idx, ic_category) VALUES (1, '공통');

-- ---------------------------------------------------------------------------
-- APP (valrevio_app)
-- ---------------------------------------------------------------------------
USE valrevio_app;

CREATE TABLE IF NOT EXISTS iv_job_category (
  idx             INT NOT NULL AUTO_INCREMENT,
  job_depth_1     INT NOT NULL,
  job_depth_2     INT NULL,
  job_depth_3     INT NULL,
  job_depth_text  VARCHAR(100) NOT NULL,
  delyn           CHAR(1) NOT NULL DEFAULT 'N',
  PRIMARY KEY (idx),
  KEY ix_iv_job_category_depth (job_depth_1, job_depth_2, job_depth_3)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_question (
  idx           INT NOT NULL AUTO_INCREMENT,
  job_idx       INT NULL,
  que_question  TEXT NULL,
  delyn         CHAR(1) NOT NULL DEFAULT 'N',
  PRIMARY KEY (idx),
  KEY ix_iv_question_job_idx (job_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS report_grade (
  idx  INT NOT NULL AUTO_INCREMENT,
  a1   VARCHAR(10) NULL,
  a2   VARCHAR(10) NULL,
  a3   VARCHAR(10) NULL,
  a4   VARCHAR(10) NULL,
  PRIMARY KEY (idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS report_school (
  idx  INT NOT NULL AUTO_INCREMENT,
  a1   VARCHAR(10) NULL,
  a2   VARCHAR(100) NULL,
  a3   VARCHAR(500) NULL,
  PRIMARY KEY (idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_university (
  idx             INT NOT NULL AUTO_INCREMENT,
  uni_name        VARCHAR(100) NOT NULL DEFAULT '',  -- = MAIN member.m_name
  uni_code        INT NOT NULL,                      -- not unique: one row per major
  uni_major_code  INT NULL,
  uni_major       VARCHAR(100) NULL,
  uni_url         VARCHAR(50) NULL,                  -- = MAIN member.m_id
  uni_type        CHAR(1) NOT NULL DEFAULT '',       -- 'U','H','C','B' or ''
  delyn           CHAR(1) NOT NULL DEFAULT 'N',
  uni_template    TINYINT NOT NULL DEFAULT 0,
  PRIMARY KEY (idx),
  KEY ix_iv_university_code (uni_code),
  KEY ix_iv_university_url (uni_url)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_member (
  idx              INT NOT NULL AUTO_INCREMENT,
  mem_name         VARCHAR(50) NULL,
  mem_tel          VARCHAR(20) NULL,
  mem_email        VARCHAR(100) NULL,
  mem_pay          VARCHAR(50) NULL,
  mem_education    VARCHAR(50) NULL,
  mem_address      VARCHAR(255) NULL,
  mem_gender       VARCHAR(10) NULL,
  mem_age          INT NULL,
  mem_career       VARCHAR(50) NULL,
  mem_ex_1         VARCHAR(20) NULL,                 -- school code (= uni_code)
  mem_ex_2         VARCHAR(20) NULL,                 -- major (= iv_university.idx)
  mem_ex_3         VARCHAR(20) NULL,                 -- 'grade/class'
  mem_reg_date     DATETIME NULL,
  mem_visit_date   DATETIME NULL,
  mem_visit_count  INT NULL,
  PRIMARY KEY (idx),
  KEY ix_iv_member_ex_1 (mem_ex_1)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_member_recruit_category (
  idx           INT NOT NULL AUTO_INCREMENT,
  mem_idx       INT NOT NULL,
  job_idx       INT NOT NULL,
  mem_rec_type  CHAR(1) NOT NULL DEFAULT 'M',
  delyn         CHAR(1) NOT NULL DEFAULT 'N',
  PRIMARY KEY (idx),
  KEY ix_iv_mrc_mem_idx (mem_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_applier (
  idx             INT NOT NULL AUTO_INCREMENT,
  mem_idx         INT NOT NULL,
  app_reg_date    DATETIME NULL,
  app_type        CHAR(1) NULL,
  app_iv_stat     INT NOT NULL DEFAULT 0,            -- signed; compared to "4"/"5"
  file_idx_thumb  INT NULL,
  delyn           CHAR(1) NOT NULL DEFAULT 'N',
  PRIMARY KEY (idx),
  KEY ix_iv_applier_mem_idx (mem_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_report_result (
  idx            INT NOT NULL AUTO_INCREMENT,
  applier_idx    INT NOT NULL,
  que_type       CHAR(1) NULL,
  repo_analysis  LONGTEXT NULL,
  repo_process   TINYINT NULL,                       -- plain TINYINT: compared to "1"/"2"
  PRIMARY KEY (idx),
  KEY ix_iv_report_result_applier (applier_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_file (
  idx             INT NOT NULL AUTO_INCREMENT,
  file_save_name  VARCHAR(255) NULL,
  file_type       CHAR(1) NULL,
  PRIMARY KEY (idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_company_suggest (
  idx    INT NOT NULL AUTO_INCREMENT,
  delyn  CHAR(1) NOT NULL DEFAULT 'N',
  PRIMARY KEY (idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS iv_company_suggest_applicant (
  idx               INT NOT NULL AUTO_INCREMENT,
  sug_idx           INT NULL,
  app_idx           INT NULL,
  old_ap_idx        INT NULL,                        -- MAIN applicant.ap_idx
  delyn             CHAR(1) NOT NULL DEFAULT 'N',
  sug_app_del_date  DATETIME NULL,
  PRIMARY KEY (idx),
  KEY ix_iv_csa_old_ap_idx (old_ap_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS config_again_request (
  idx               INT NOT NULL AUTO_INCREMENT,
  sug_app_idx       INT NOT NULL,
  ag_req_stat       CHAR(1) NULL,
  ag_req_com        CHAR(1) NULL,
  delyn             CHAR(1) NOT NULL DEFAULT 'N',
  ag_req_mode_date  DATETIME NULL,
  PRIMARY KEY (idx),
  KEY ix_config_again_request_sug_app (sug_app_idx)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Seed row. Every list leaves uni_type 'B' out; Register takes MAX(uni_code)+1
-- and fails on an empty table.
INSERT IGNORE INTO iv_university (idx, uni_name, uni_code, uni_url, uni_type, delyn, uni_template)
VALUES (1, '기본', 1000, '', 'B', 'N', 0);
