-- The competition database that the judges' tablets join.

-- The competition being judged: one row.
CREATE TABLE IF NOT EXISTS competition (
  name           VARCHAR(100) NOT NULL,
  venue          VARCHAR(100) NOT NULL DEFAULT '',
  comp_date      DATE         NOT NULL,
  has_concurrent BOOLEAN      NOT NULL DEFAULT FALSE,
  has_num_skills BOOLEAN      NOT NULL DEFAULT FALSE,
  has_labels     BOOLEAN      NOT NULL DEFAULT FALSE,
  dmt_from7      BOOLEAN      NOT NULL DEFAULT FALSE,
  dmt_one_skill  INT          NOT NULL DEFAULT 9
);

-- The judges that joined, by panel and judge number. A pass_number set here by the competition is
-- taken up by that judge's tablet on its next reconnect, and cleared.
CREATE TABLE IF NOT EXISTS panels (
  panel       INT         NOT NULL,
  judge       INT         NOT NULL,
  ip_addr     VARCHAR(45) NOT NULL,
  joined      DATETIME    NOT NULL,
  pass_number INT         NULL,
  PRIMARY KEY (panel, judge)
);
